using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.IO;

namespace bralaVo
{
	/// <summary>
	/// Property-grid drop-down editor that lists every .lst file found under the application's
	/// startup folder and returns the current device's template named by the full path of the one picked.
	/// </summary>
	public class defaultTemplateTypeEditor : UITypeEditor
	{
		private IWindowsFormsEditorService _editorService;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Indicates that this editor can display a drop-down interface
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			
			_editorService = provider.GetService(typeof(IWindowsFormsEditorService)) 
				as IWindowsFormsEditorService;

			if (_editorService != null)
			{

				//Display/choose a TemplateFile *.lst in the editor
				ListBox listBox = new ListBox();
				// Picking an item closes the drop-down at once, so a single click commits the
				// choice.
				listBox.SelectedValueChanged += new EventHandler(OnListBoxSelectedValueChanged);

				listBox.Items.Clear();
				DirectoryInfo di = new DirectoryInfo(System.Windows.Forms.Application.StartupPath);

				//Iterate and get all lst files in the application path directory
				FileInfo[] fi = di.GetFiles("*.lst", System.IO.SearchOption.AllDirectories);
				foreach (FileInfo tfi in fi)
				{
					listBox.Items.Add(tfi.FullName);						
				}

				if (listBox.Items.Count < 1)
				{
					MessageBox.Show("List Box is Empty!");
				}

                // Blocks until the drop-down closes, either by a pick or by the user clicking
                // away.
                _editorService.DropDownControl(listBox);

				if (listBox.SelectedItem != null)
				{
					return piTemplate.fromName(listBox.SelectedItem.ToString());
				}
			}

			// Cancelling, or having no editor service, keeps the previous value.
			return value;
		}

		private void OnListBoxSelectedValueChanged(object sender, EventArgs e)
		{
			_editorService.CloseDropDown();
		}
	}
}
