using System;
using System.Drawing;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// The window that shows the device's screen; shown or hidden by the Show Device Screen option.
    /// </summary>
    public class formGateway : Form
    {
        private System.ComponentModel.IContainer components = null;

        public formGateway()
        {
            InitializeComponent();
            updateScreenSize();
        }

        /// <summary>
        /// Sizes the screen from Settings.screenSize: 1, 1.5 or 2 times the base size.
        /// </summary>
        public void updateScreenSize()
        {
            ucSetup.updateScreenSize();
            this.ClientSize = new Size(Properties.Settings.Default.screenWidth, Properties.Settings.Default.screenHeight);
        }

        private void formGateway_FormClosing(object sender, FormClosingEventArgs e)
        {
            // closing by hand only hides it, so the option can show it again
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // formGateway
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(240, 400);
            this.BackColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "formGateway";
            this.ShowInTaskbar = false;
            this.Text = "Device Screen";
            this.FormClosing += new FormClosingEventHandler(this.formGateway_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
