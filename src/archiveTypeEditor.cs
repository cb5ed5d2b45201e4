/*
 * Gives the property grid a drop-down editor for archive settings. EditValue fills a
 * single-selection list from piArchive.getAllStates, preselects an entry from the current value,
 * and shows the list through the editor service. It then turns the chosen text back into an
 * archive object. The list's selection handler closes the drop-down, which lets DropDownControl
 * return, and the _editorService field links the two methods.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// Property-grid drop-down that shows "On"/"Off" and stores a piArchiveOn or a piArchiveOff.
    /// </summary>
    public class archiveTypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _editorService;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                _editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (_editorService != null)
                {
                    ListBox listBox = new ListBox();
                    listBox.SelectionMode = SelectionMode.One;
                    listBox.SelectedValueChanged += OnListBoxSelectedValueChanged;
                    foreach (string itm in piArchive.getAllStates())
                        listBox.Items.Add(itm);
                    // The preselection expects "On" at index 0 and "Off" at index 1, as
                    // getAllStates orders them; any other value, null included, preselects Off.
                    if (value is piArchive && ((piArchive)value).type == piArchive.ARCHIVE_TYPE_ON)
                        listBox.SelectedIndex = 0;
                    else
                        listBox.SelectedIndex = 1;


                    _editorService.DropDownControl(listBox);
                    if (listBox.SelectedItem != null && listBox.SelectedItem.ToString().Length > 0)
                    {
                        // Choosing On keeps an existing piArchiveOn so its When and Time survive,
                        // while Off always gives a new piArchiveOff.
                        if (listBox.SelectedItem.ToString() == "On")
                            return value is piArchiveOn ? value : new piArchiveOn();
                        else
                            return new piArchiveOff();
                    }
                }
            }
            // Without a context, instance, provider, editor service or selection, the value is
            // returned unchanged.
            return value;
        }

        private void OnListBoxSelectedValueChanged(object sender, EventArgs e)
        {
            // Close the drop down as soon as something is clicked.
            if (_editorService != null)
            {
                _editorService.CloseDropDown();
            }
        }
    }
}
