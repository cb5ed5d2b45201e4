/*
 * A split view with the environment's property grid on the left and the current device's grid on
 * the right. loadObjects runs on Load and can be called again to show objects that have been
 * replaced.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// The Properties screen: the environment, and beside it the current device.
    /// </summary>
    public class ucProperties : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private SplitContainer scProperties;
        private PropertyGrid pgEnvironment;
        private PropertyGrid pgDevice;

        public ucProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// (Re)shows piEnvironment.environment and, when there is one, piDevice.currentDevice.
        /// </summary>
        public void loadObjects()
        {
            pgEnvironment.SelectedObject = piEnvironment.environment;
            pgDevice.SelectedObject = piDevice.currentDevice;
            // The grids keep the objects they were given, so a new environment or device object
            // needs another call. With no current device the device side is hidden.
            scProperties.Panel2Collapsed = (piDevice.currentDevice == null);
        }

        private void ucProperties_Load(object sender, EventArgs e)
        {
            loadObjects();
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
            this.scProperties = new SplitContainer();
            this.pgEnvironment = new PropertyGrid();
            this.pgDevice = new PropertyGrid();
            this.scProperties.Panel1.SuspendLayout();
            this.scProperties.Panel2.SuspendLayout();
            this.scProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // scProperties
            // 
            this.scProperties.Dock = DockStyle.Fill;
            this.scProperties.Location = new Point(0, 0);
            this.scProperties.Name = "scProperties";
            this.scProperties.Panel1.Controls.Add(this.pgEnvironment);
            this.scProperties.Panel2.Controls.Add(this.pgDevice);
            this.scProperties.Size = new Size(600, 450);
            this.scProperties.SplitterDistance = 300;
            this.scProperties.TabIndex = 0;
            // 
            // pgEnvironment
            // 
            this.pgEnvironment.Dock = DockStyle.Fill;
            this.pgEnvironment.Location = new Point(0, 0);
            this.pgEnvironment.Name = "pgEnvironment";
            this.pgEnvironment.Size = new Size(300, 450);
            this.pgEnvironment.TabIndex = 0;
            // 
            // pgDevice
            // 
            this.pgDevice.Dock = DockStyle.Fill;
            this.pgDevice.Location = new Point(0, 0);
            this.pgDevice.Name = "pgDevice";
            this.pgDevice.Size = new Size(296, 450);
            this.pgDevice.TabIndex = 0;
            // 
            // ucProperties
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.scProperties);
            this.Name = "ucProperties";
            this.Size = new Size(600, 450);
            this.Load += new EventHandler(this.ucProperties_Load);
            this.scProperties.Panel1.ResumeLayout(false);
            this.scProperties.Panel2.ResumeLayout(false);
            this.scProperties.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
