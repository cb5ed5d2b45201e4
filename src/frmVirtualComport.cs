/*
 * A modal dialog lists the machine's serial port names in a list box. OK stores the selected name
 * in selectedPort and returns DialogResult.OK, and Cancel returns DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace bralaVo
{
    public class frmVirtualComport : Form
    {
        private IContainer components;
        private ListBox lbPorts;
        private Button btnCancel;
        private Button btnOK;

        public string selectedPort { get; set; }

        public frmVirtualComport()
        {
            InitializeComponent();

            // The list is filled once at construction, after InitializeComponent has created
            // lbPorts.
            foreach (string port in SerialPort.GetPortNames())
                lbPorts.Items.Add(port);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing selected, OK still returns OK and selectedPort keeps its earlier value,
            // which is null unless the caller set it.
            if (lbPorts.SelectedItem != null)
                selectedPort = lbPorts.SelectedItem.ToString();
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbPorts = new ListBox();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.SuspendLayout();
            //
            // lbPorts
            //
            this.lbPorts.FormattingEnabled = true;
            this.lbPorts.Location = new Point(12, 12);
            this.lbPorts.Name = "lbPorts";
            this.lbPorts.Size = new Size(260, 160);
            this.lbPorts.TabIndex = 0;
            //
            // btnCancel
            //
            this.btnCancel.Location = new Point(197, 182);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            //
            // btnOK
            //
            this.btnOK.Location = new Point(116, 182);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            //
            // frmVirtualComport
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 217);
            this.Controls.Add(this.lbPorts);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVirtualComport";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Virtual Comport";
            this.ResumeLayout(false);
        }
    }
}
