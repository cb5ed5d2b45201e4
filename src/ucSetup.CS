using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace bralaVo
{
    public class ucSetup : UserControl
    {
        public const string DIR_SYNC = "sync";
        public const string DIR_ERROR = "error";

        private System.ComponentModel.IContainer components = null;
        private TabControl tabGeneralSetup;
        private TabPage tpGeneral;
        private TabPage tpDevice;
        private ImageList ilSetupTab;
        private ucSetupGeneral ucSetupGeneral1;
        private ucSetupDevice ucSetupDevice1;

        public ucSetup()
        {
            InitializeComponent();

            checkSubDirectories();

            ucSetupGeneral1.Parent = tpGeneral;
            ucSetupDevice1.Parent = tpDevice;

        }

        private void ucSetup_Load(object sender, EventArgs e)
        {
        }

        public static void checkSubDirectories()
        {
            string dirPath = piFiles.PATH_FILES + "\\" + DIR_SYNC;
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
            
            dirPath = piFiles.PATH_FILES + "\\" + DIR_ERROR;
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
        }

        private void updateScreenSize()
        {
            if (Properties.Settings.Default.screenSize == 1)
            {
                Properties.Settings.Default.screenWidth = bralaVo.DEFAULT_SCREEN_WIDTH;
                Properties.Settings.Default.screenHeight = bralaVo.DEFAULT_SCREEN_HEIGHT;
            }

            if (Properties.Settings.Default.screenSize == 2)
            {
                Properties.Settings.Default.screenWidth = (int)(bralaVo.DEFAULT_SCREEN_WIDTH*1.5);
                Properties.Settings.Default.screenHeight = (int)(bralaVo.DEFAULT_SCREEN_HEIGHT*1.5);
            }
            
            if (Properties.Settings.Default.screenSize == 3)
            {
                Properties.Settings.Default.screenWidth = bralaVo.DEFAULT_SCREEN_WIDTH*2;
                Properties.Settings.Default.screenHeight = bralaVo.DEFAULT_SCREEN_HEIGHT * 2;
            }
        }
        
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();
            fb.ShowDialog();

            Properties.Settings.Default.translationForlder = fb.SelectedPath;
        }

        private void tbCheckFrequency_Leave(object sender, EventArgs e)
        {
            Control tbCheckFrequency = (Control)sender;
            int n;
            n = piValidate.getInteger(tbCheckFrequency.Text);
            if (n != -1)
            {
                Properties.Settings.Default.defaultFrequency = n;
                
                bralaVo.Debug("frequency changed to " + Properties.Settings.Default.defaultFrequency.ToString());
            }
            else
            {
                bralaVo.Debug("Invalid frequency value.");
                MessageBox.Show("Invalid frequency value.", "Warning");
                return;
            }
        }

        private void tbScreenUpdateFrequency_Leave(object sender, EventArgs e)
        {
            Control tbScreenUpdateFrequency = (Control)sender;
            int n = piValidate.getInteger(tbScreenUpdateFrequency.Text);
            if (n != -1)
            {
                Properties.Settings.Default.screenFrequency = n;
                bralaVo.Debug("Screen frequency changed to " + Properties.Settings.Default.screenFrequency.ToString());
            }
            else
            {
                bralaVo.Debug("Invalid screen frequency value.");
                MessageBox.Show("Invalid screen frequency value.", "Warning");
                return;
            }
        }

        private void rbSize1_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.screenSize = 1;
            bralaVo.pGateway.formGateway.updateScreenSize();
        }

        private void rbSize2_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.screenSize = 2;
            bralaVo.pGateway.formGateway.updateScreenSize();
        }

        private void rbSize3_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.screenSize = 3;
            bralaVo.pGateway.formGateway.updateScreenSize();
        }

        private void cbTranslator_DropDown(object sender, EventArgs e)
        {
            ComboBox cbTranslator = (ComboBox)sender;
            cbTranslator.Items.Clear();
            cbTranslator.Items.Add("None");

            if (Directory.Exists(piFiles.PATH_DESCRIPTOR))
            {
                DirectoryInfo dinfo = new DirectoryInfo(piFiles.PATH_DESCRIPTOR);
                FileInfo[] TFiles = dinfo.GetFiles("*.xml");

                foreach (FileInfo f in TFiles)
                {
                    if (f.Name != "gw-detection.xml")
                        cbTranslator.Items.Add(f.Name.Replace(".xml", ""));
                }
            }

            cbTranslator.Text = Properties.Settings.Default.translationDefinition;
        }

        private void cbTranslator_SelectedIndexChanged(object sender, EventArgs e)
        {
            Control cbTranslator = (Control)sender;
            Properties.Settings.Default.translationDefinition = cbTranslator.Text;
            piFiles.errorPIMLDefinitionFilename = cbTranslator.Text;
        }

        private void cbShowScreen_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cbShowScreen = (CheckBox)sender;
            Properties.Settings.Default.visibleScreen = cbShowScreen.Checked;

            // make screen visible
            if (Properties.Settings.Default.visibleScreen)
            {
                bralaVo.pGateway.formGateway.Show();
            }
            else
            {
                bralaVo.pGateway.formGateway.Hide();
            }
        }

        private void tbName_Leave(object sender, EventArgs e)
        {
            Control tbName = (Control)sender;
            bralaVo.pGateway.machineName = tbName.Text;
            Properties.Settings.Default.machineName = tbName.Text;
        }

        private void btnDBBrowse_Click(object sender, EventArgs e)
        {
        }

        private void btnDBUpload_Click(object sender, EventArgs e)
        {
        }

        private void tabGeneralSetup_SelectedIndexChanged(object sender, EventArgs e)
        {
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
            this.components = new System.ComponentModel.Container();
            this.tabGeneralSetup = new TabControl();
            this.tpGeneral = new TabPage();
            this.ucSetupGeneral1 = new ucSetupGeneral();
            this.tpDevice = new TabPage();
            this.ucSetupDevice1 = new ucSetupDevice();
            this.ilSetupTab = new ImageList(this.components);
            this.tabGeneralSetup.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            this.tpDevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabGeneralSetup
            // 
            this.tabGeneralSetup.Controls.Add(this.tpGeneral);
            this.tabGeneralSetup.Controls.Add(this.tpDevice);
            this.tabGeneralSetup.Dock = DockStyle.Fill;
            this.tabGeneralSetup.ImageList = this.ilSetupTab;
            this.tabGeneralSetup.Location = new Point(0, 0);
            this.tabGeneralSetup.Name = "tabGeneralSetup";
            this.tabGeneralSetup.SelectedIndex = 0;
            this.tabGeneralSetup.Size = new Size(700, 480);
            this.tabGeneralSetup.TabIndex = 0;
            this.tabGeneralSetup.SelectedIndexChanged += new EventHandler(this.tabGeneralSetup_SelectedIndexChanged);
            // 
            // tpGeneral
            // 
            this.tpGeneral.Controls.Add(this.ucSetupGeneral1);
            this.tpGeneral.Location = new Point(4, 22);
            this.tpGeneral.Name = "tpGeneral";
            this.tpGeneral.Padding = new Padding(3);
            this.tpGeneral.Size = new Size(692, 454);
            this.tpGeneral.TabIndex = 0;
            this.tpGeneral.Text = "General";
            this.tpGeneral.UseVisualStyleBackColor = true;
            // 
            // ucSetupGeneral1
            // 
            this.ucSetupGeneral1.Dock = DockStyle.Fill;
            this.ucSetupGeneral1.Location = new Point(3, 3);
            this.ucSetupGeneral1.Name = "ucSetupGeneral1";
            this.ucSetupGeneral1.Size = new Size(686, 448);
            this.ucSetupGeneral1.TabIndex = 0;
            // 
            // tpDevice
            // 
            this.tpDevice.Controls.Add(this.ucSetupDevice1);
            this.tpDevice.Location = new Point(4, 22);
            this.tpDevice.Name = "tpDevice";
            this.tpDevice.Padding = new Padding(3);
            this.tpDevice.Size = new Size(692, 454);
            this.tpDevice.TabIndex = 1;
            this.tpDevice.Text = "Device";
            this.tpDevice.UseVisualStyleBackColor = true;
            // 
            // ucSetupDevice1
            // 
            this.ucSetupDevice1.Dock = DockStyle.Fill;
            this.ucSetupDevice1.Location = new Point(3, 3);
            this.ucSetupDevice1.Name = "ucSetupDevice1";
            this.ucSetupDevice1.Size = new Size(686, 448);
            this.ucSetupDevice1.TabIndex = 0;
            // 
            // ilSetupTab
            // 
            this.ilSetupTab.ColorDepth = ColorDepth.Depth32Bit;
            this.ilSetupTab.ImageSize = new Size(16, 16);
            this.ilSetupTab.TransparentColor = Color.Transparent;
            // 
            // ucSetup
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabGeneralSetup);
            this.Name = "ucSetup";
            this.Size = new Size(700, 480);
            this.Load += new EventHandler(this.ucSetup_Load);
            this.tabGeneralSetup.ResumeLayout(false);
            this.tpGeneral.ResumeLayout(false);
            this.tpDevice.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
