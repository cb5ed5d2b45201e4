using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace bralaVo
{
    public class ucSetupGeneral : UserControl
    {
        public static PropertyGrid pgSetupGeneral = null;

        private System.ComponentModel.IContainer components = null;
        private PropertyGrid pgGeneral;
        
        public ucSetupGeneral()
        {
            InitializeComponent();
            pgSetupGeneral = pgGeneral;
        }

        private void ucSetupGeneral_Load(object sender, EventArgs e)
        {
            pgGeneral.SelectedObject = Properties.Settings.Default;
            pgGeneral.Visible = true;
        }

        private void pgGeneral_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.Label == "Show Properties")
            {
                bralaVo.sendToScreen(OP.SCREEN_PROPERTIES);
            }

            if (e.ChangedItem.Label == "Show Properties on Start")
            {
                if (Properties.Settings.Default.showProperties == true)
                {
                    bralaVo.showProperties();
                }
            }
        }

        private void pgGeneral_Leave(object sender, EventArgs e)
        {
            Properties.Settings.Default.Save();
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
            this.pgGeneral = new PropertyGrid();
            this.SuspendLayout();
            // 
            // pgGeneral
            // 
            this.pgGeneral.Dock = DockStyle.Fill;
            this.pgGeneral.Location = new Point(0, 0);
            this.pgGeneral.Name = "pgGeneral";
            this.pgGeneral.Size = new Size(600, 450);
            this.pgGeneral.TabIndex = 0;
            this.pgGeneral.PropertyValueChanged += new PropertyValueChangedEventHandler(this.pgGeneral_PropertyValueChanged);
            this.pgGeneral.Leave += new EventHandler(this.pgGeneral_Leave);
            // 
            // ucSetupGeneral
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pgGeneral);
            this.Name = "ucSetupGeneral";
            this.Size = new Size(600, 450);
            this.Load += new EventHandler(this.ucSetupGeneral_Load);
            this.ResumeLayout(false);
        }
    }
}
