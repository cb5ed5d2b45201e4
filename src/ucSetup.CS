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
        private TabPage tpOptions;
        private Label lblCheckFrequency;
        private TextBox tbCheckFrequency;
        private Label lblScreenUpdateFrequency;
        private TextBox tbScreenUpdateFrequency;
        private Label lblScreenSize;
        private RadioButton rbSize1;
        private RadioButton rbSize2;
        private RadioButton rbSize3;
        private Label lblTranslator;
        private ComboBox cbTranslator;
        private CheckBox cbShowScreen;
        private Label lblName;
        private TextBox tbName;
        private Label lblTranslationFolder;
        private Button btnBrowse;

        public ucSetup()
        {
            InitializeComponent();

            checkSubDirectories();

            ucSetupGeneral1.Parent = tpGeneral;
            ucSetupDevice1.Parent = tpDevice;

        }

        private void ucSetup_Load(object sender, EventArgs e)
        {
            tbCheckFrequency.Text = Properties.Settings.Default.defaultFrequency.ToString();
            tbScreenUpdateFrequency.Text = Properties.Settings.Default.screenFrequency.ToString();
            rbSize1.Checked = Properties.Settings.Default.screenSize == 1;
            rbSize2.Checked = Properties.Settings.Default.screenSize == 2;
            rbSize3.Checked = Properties.Settings.Default.screenSize == 3;
            cbTranslator.Text = Properties.Settings.Default.translationDefinition;
            cbShowScreen.Checked = Properties.Settings.Default.visibleScreen;
            tbName.Text = Properties.Settings.Default.machineName;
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

        public static void updateScreenSize()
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
            this.tpOptions = new TabPage();
            this.lblCheckFrequency = new Label();
            this.tbCheckFrequency = new TextBox();
            this.lblScreenUpdateFrequency = new Label();
            this.tbScreenUpdateFrequency = new TextBox();
            this.lblScreenSize = new Label();
            this.rbSize1 = new RadioButton();
            this.rbSize2 = new RadioButton();
            this.rbSize3 = new RadioButton();
            this.lblTranslator = new Label();
            this.cbTranslator = new ComboBox();
            this.cbShowScreen = new CheckBox();
            this.lblName = new Label();
            this.tbName = new TextBox();
            this.lblTranslationFolder = new Label();
            this.btnBrowse = new Button();
            this.ilSetupTab = new ImageList(this.components);
            this.tabGeneralSetup.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            this.tpDevice.SuspendLayout();
            this.tpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabGeneralSetup
            // 
            this.tabGeneralSetup.Controls.Add(this.tpGeneral);
            this.tabGeneralSetup.Controls.Add(this.tpDevice);
            this.tabGeneralSetup.Controls.Add(this.tpOptions);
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
            // tpOptions
            // 
            this.tpOptions.Controls.Add(this.lblCheckFrequency);
            this.tpOptions.Controls.Add(this.tbCheckFrequency);
            this.tpOptions.Controls.Add(this.lblScreenUpdateFrequency);
            this.tpOptions.Controls.Add(this.tbScreenUpdateFrequency);
            this.tpOptions.Controls.Add(this.lblScreenSize);
            this.tpOptions.Controls.Add(this.rbSize1);
            this.tpOptions.Controls.Add(this.rbSize2);
            this.tpOptions.Controls.Add(this.rbSize3);
            this.tpOptions.Controls.Add(this.lblTranslator);
            this.tpOptions.Controls.Add(this.cbTranslator);
            this.tpOptions.Controls.Add(this.cbShowScreen);
            this.tpOptions.Controls.Add(this.lblName);
            this.tpOptions.Controls.Add(this.tbName);
            this.tpOptions.Controls.Add(this.lblTranslationFolder);
            this.tpOptions.Controls.Add(this.btnBrowse);
            this.tpOptions.Location = new Point(4, 22);
            this.tpOptions.Name = "tpOptions";
            this.tpOptions.Padding = new Padding(3);
            this.tpOptions.Size = new Size(692, 454);
            this.tpOptions.TabIndex = 2;
            this.tpOptions.Text = "Options";
            this.tpOptions.UseVisualStyleBackColor = true;
            // 
            // lblCheckFrequency
            // 
            this.lblCheckFrequency.AutoSize = true;
            this.lblCheckFrequency.Location = new Point(12, 15);
            this.lblCheckFrequency.Name = "lblCheckFrequency";
            this.lblCheckFrequency.Text = "Check Frequency (ms)";
            // 
            // tbCheckFrequency
            // 
            this.tbCheckFrequency.Location = new Point(200, 12);
            this.tbCheckFrequency.Name = "tbCheckFrequency";
            this.tbCheckFrequency.Size = new Size(100, 20);
            this.tbCheckFrequency.TabIndex = 0;
            this.tbCheckFrequency.Leave += new EventHandler(this.tbCheckFrequency_Leave);
            // 
            // lblScreenUpdateFrequency
            // 
            this.lblScreenUpdateFrequency.AutoSize = true;
            this.lblScreenUpdateFrequency.Location = new Point(12, 41);
            this.lblScreenUpdateFrequency.Name = "lblScreenUpdateFrequency";
            this.lblScreenUpdateFrequency.Text = "Screen Update Frequency (ms)";
            // 
            // tbScreenUpdateFrequency
            // 
            this.tbScreenUpdateFrequency.Location = new Point(200, 38);
            this.tbScreenUpdateFrequency.Name = "tbScreenUpdateFrequency";
            this.tbScreenUpdateFrequency.Size = new Size(100, 20);
            this.tbScreenUpdateFrequency.TabIndex = 1;
            this.tbScreenUpdateFrequency.Leave += new EventHandler(this.tbScreenUpdateFrequency_Leave);
            // 
            // lblScreenSize
            // 
            this.lblScreenSize.AutoSize = true;
            this.lblScreenSize.Location = new Point(12, 67);
            this.lblScreenSize.Name = "lblScreenSize";
            this.lblScreenSize.Text = "Screen Size";
            // 
            // rbSize1
            // 
            this.rbSize1.AutoSize = true;
            this.rbSize1.Location = new Point(200, 65);
            this.rbSize1.Name = "rbSize1";
            this.rbSize1.TabIndex = 2;
            this.rbSize1.Text = "1 x";
            this.rbSize1.Click += new EventHandler(this.rbSize1_Click);
            // 
            // rbSize2
            // 
            this.rbSize2.AutoSize = true;
            this.rbSize2.Location = new Point(310, 65);
            this.rbSize2.Name = "rbSize2";
            this.rbSize2.TabIndex = 3;
            this.rbSize2.Text = "1.5 x";
            this.rbSize2.Click += new EventHandler(this.rbSize2_Click);
            // 
            // rbSize3
            // 
            this.rbSize3.AutoSize = true;
            this.rbSize3.Location = new Point(420, 65);
            this.rbSize3.Name = "rbSize3";
            this.rbSize3.TabIndex = 4;
            this.rbSize3.Text = "2 x";
            this.rbSize3.Click += new EventHandler(this.rbSize3_Click);
            // 
            // lblTranslator
            // 
            this.lblTranslator.AutoSize = true;
            this.lblTranslator.Location = new Point(12, 95);
            this.lblTranslator.Name = "lblTranslator";
            this.lblTranslator.Text = "Translator Definition";
            // 
            // cbTranslator
            // 
            this.cbTranslator.Location = new Point(200, 92);
            this.cbTranslator.Name = "cbTranslator";
            this.cbTranslator.Size = new Size(200, 21);
            this.cbTranslator.TabIndex = 5;
            this.cbTranslator.DropDown += new EventHandler(this.cbTranslator_DropDown);
            this.cbTranslator.SelectedIndexChanged += new EventHandler(this.cbTranslator_SelectedIndexChanged);
            // 
            // cbShowScreen
            // 
            this.cbShowScreen.AutoSize = true;
            this.cbShowScreen.Location = new Point(200, 121);
            this.cbShowScreen.Name = "cbShowScreen";
            this.cbShowScreen.TabIndex = 6;
            this.cbShowScreen.Text = "Show Device Screen";
            this.cbShowScreen.CheckedChanged += new EventHandler(this.cbShowScreen_CheckedChanged);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new Point(12, 149);
            this.lblName.Name = "lblName";
            this.lblName.Text = "Machine Name";
            // 
            // tbName
            // 
            this.tbName.Location = new Point(200, 146);
            this.tbName.Name = "tbName";
            this.tbName.Size = new Size(200, 20);
            this.tbName.TabIndex = 7;
            this.tbName.Leave += new EventHandler(this.tbName_Leave);
            // 
            // lblTranslationFolder
            // 
            this.lblTranslationFolder.AutoSize = true;
            this.lblTranslationFolder.Location = new Point(12, 177);
            this.lblTranslationFolder.Name = "lblTranslationFolder";
            this.lblTranslationFolder.Text = "Translation Folder";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new Point(200, 172);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(75, 23);
            this.btnBrowse.TabIndex = 8;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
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
            this.tpOptions.ResumeLayout(false);
            this.tpOptions.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
