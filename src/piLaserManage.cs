/*
 * Holds the laser meter mode as an enabled flag plus the column its reading goes to, saved to and
 * read from the environment XML. The file also holds a shared drop-down base for the grid's
 * editors. Its pick method shows a ListBox through the editor service, and the first selection
 * change closes the drop-down. The laser editor builds a new object from the chosen state and
 * carries the column over.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace bralaVo
{
    /// <summary>
    /// Laser meter mode: on or off, and the column its reading goes to. Kept in the environment's
    /// XML under piEnvironment.ITEM_LASER_MODE.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class piLaserManage
    {
        public const string STATE_ON = "On";
        public const string STATE_OFF = "Off";

        public const string ITEM_ENABLED = "enabled";
        bool _enabled;

        [Browsable(false)]
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public const string ITEM_COLUMN = "column";
        int _column;

        /// <summary>
        /// Column is the only browsable member, so the expanded node shows just Column, while On or
        /// Off comes from ToString.
        /// </summary>
        [DisplayName("Column")]
        public int column
        {
            get { return _column; }
            set { _column = value; }
        }

        public static string[] getAllStates()
        {
            return new string[] { STATE_ON, STATE_OFF };
        }

        public override string ToString()
        {
            return _enabled ? STATE_ON : STATE_OFF;
        }

        public void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            XmlNode xnLaser = xd.CreateElement(piEnvironment.ITEM_LASER_MODE);
            xnLaser.appendChild(ref xd, ITEM_ENABLED, _enabled);
            xnLaser.appendChild(ref xd, ITEM_COLUMN, _column);
            xnMain.AppendChild(xnLaser);
        }

        public void FromXML(XmlNode pxn)
        {
            foreach (XmlNode xn in pxn.ChildNodes)
            {
                switch (xn.Name)
                {
                    case ITEM_ENABLED: _enabled = bool.Parse(xn.InnerText); break;
                    // int.Parse throws on text that is not a whole number, and no range is checked
                    // on the column.
                    case ITEM_COLUMN: _column = int.Parse(xn.InnerText); break;
                }
            }
        }
    }

    /// <summary>
    /// Drop-down of names for the grid's object editors; closes on the first click.
    /// </summary>
    public abstract class listTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Kept in a field so that the selection handler can close the drop-down that pick opened.
        /// </summary>
        private IWindowsFormsEditorService _editorService;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// The name picked, or null when there is no editor service or nothing was picked.
        /// </summary>
        protected string pick(IServiceProvider provider, string[] names, string current)
        {
            _editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (_editorService == null)
                return null;
            ListBox listBox = new ListBox();
            listBox.SelectionMode = SelectionMode.One;
            listBox.Items.AddRange(names);
            // The current name is selected before the handler is attached, so preselecting it does
            // not close the drop-down at once. A current name that is not in the list leaves
            // nothing selected.
            listBox.SelectedItem = current;
            listBox.SelectedValueChanged += OnListBoxSelectedValueChanged;
            // DropDownControl blocks until CloseDropDown runs or the user dismisses the list. If
            // it is dismissed without a click, the preselected current name is returned rather
            // than null.
            _editorService.DropDownControl(listBox);
            return listBox.SelectedItem as string;
        }

        private void OnListBoxSelectedValueChanged(object sender, EventArgs e)
        {
            // Any selection change, including a click on the already selected row if it raises the
            // event, ends the edit.
            _editorService.CloseDropDown();
        }
    }

    public class laserModeTypeEditor : listTypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            piLaserManage lm = value as piLaserManage ?? new piLaserManage();
            string s = pick(provider, piLaserManage.getAllStates(), lm.ToString());
            if (s == null)
                return value;
            // Only the on or off state is taken from the pick, and the column stays that of the
            // old object.
            return new piLaserManage { enabled = (s == piLaserManage.STATE_ON), column = lm.column };
        }
    }
}
