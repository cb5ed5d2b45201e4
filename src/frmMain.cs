using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// The main window: the Run, Setup, Database, Remote Files and Properties screens and the status strip.
    /// </summary>
    public class frmMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TabControl tcMain;
        private TabPage tpRun;
        private TabPage tpSetup;
        private TabPage tpDatabase;
        private TabPage tpRemoteFiles;
        private TabPage tpProperties;
        private ucSetup ucSetup1;
        private ucProperties ucProperties1;
        private StatusStrip ssMain;
        private Timer tmrCheck;

        public frmMain()
        {
            bralaVo.mainForm = this;

            piEnvironment.environment = new piEnvironment();
            piFiles.init();
            piEnvironment.environment.Load();
            bralaVo.createDataFolders();

            bralaVo.pGateway.formGateway = new formGateway();

            InitializeComponent();

            ucRun.uc.Dock = DockStyle.Fill;
            tpRun.Controls.Add(ucRun.uc);

            ucViewDatabase.uc = new ucViewDatabase();
            ucViewDatabase.uc.Dock = DockStyle.Fill;
            tpDatabase.Controls.Add(ucViewDatabase.uc);
            ucViewDatabase.uc.init();

            ucViewRemoteFontFiles.uc = new ucViewRemoteFontFiles();
            ucViewRemoteFontFiles.uc.Dock = DockStyle.Fill;
            tpRemoteFiles.Controls.Add(ucViewRemoteFontFiles.uc);

            tmrCheck.Interval = Properties.Settings.Default.defaultFrequency;
            tmrCheck.Enabled = true;
        }

        /// <summary>
        /// Brings the screen named by op to the front.
        /// </summary>
        public void sendToScreen(OP op)
        {
            switch (op)
            {
                case OP.SCREEN_RUN:          tcMain.SelectedTab = tpRun;         break;
                case OP.SCREEN_SETUP:        tcMain.SelectedTab = tpSetup;       break;
                case OP.SCREEN_DATABASE:     tcMain.SelectedTab = tpDatabase;    break;
                case OP.SCREEN_REMOTE_FILES: tcMain.SelectedTab = tpRemoteFiles; break;
                case OP.SCREEN_PROPERTIES:   tcMain.SelectedTab = tpProperties;  break;
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.visibleScreen)
                bralaVo.pGateway.formGateway.Show();

            if (Properties.Settings.Default.showProperties)
                bralaVo.showProperties();
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            piEnvironment.environment.Save();
            Properties.Settings.Default.Save();
            piDevice.closeAll();
        }

        private void tcMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tcMain.SelectedTab == tpProperties)
                ucProperties1.loadObjects();
        }

        private void tmrCheck_Tick(object sender, EventArgs e)
        {
            // the check frequency can change in Setup
            if (Properties.Settings.Default.defaultFrequency > 0 && tmrCheck.Interval != Properties.Settings.Default.defaultFrequency)
                tmrCheck.Interval = Properties.Settings.Default.defaultFrequency;

            ucRun.uc.addToList("");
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
            this.tcMain = new TabControl();
            this.tpRun = new TabPage();
            this.tpSetup = new TabPage();
            this.ucSetup1 = new ucSetup();
            this.tpDatabase = new TabPage();
            this.tpRemoteFiles = new TabPage();
            this.tpProperties = new TabPage();
            this.ucProperties1 = new ucProperties();
            this.ssMain = new StatusStrip();
            this.tmrCheck = new Timer(this.components);
            this.tcMain.SuspendLayout();
            this.tpSetup.SuspendLayout();
            this.tpProperties.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcMain
            // 
            this.tcMain.Controls.Add(this.tpRun);
            this.tcMain.Controls.Add(this.tpSetup);
            this.tcMain.Controls.Add(this.tpDatabase);
            this.tcMain.Controls.Add(this.tpRemoteFiles);
            this.tcMain.Controls.Add(this.tpProperties);
            this.tcMain.Dock = DockStyle.Fill;
            this.tcMain.Location = new Point(0, 0);
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new Size(1008, 608);
            this.tcMain.TabIndex = 0;
            this.tcMain.SelectedIndexChanged += new EventHandler(this.tcMain_SelectedIndexChanged);
            // 
            // tpRun
            // 
            this.tpRun.Location = new Point(4, 22);
            this.tpRun.Name = "tpRun";
            this.tpRun.Size = new Size(1000, 582);
            this.tpRun.TabIndex = 0;
            this.tpRun.Text = "Run";
            this.tpRun.UseVisualStyleBackColor = true;
            // 
            // tpSetup
            // 
            this.tpSetup.Controls.Add(this.ucSetup1);
            this.tpSetup.Location = new Point(4, 22);
            this.tpSetup.Name = "tpSetup";
            this.tpSetup.Size = new Size(1000, 582);
            this.tpSetup.TabIndex = 1;
            this.tpSetup.Text = "Setup";
            this.tpSetup.UseVisualStyleBackColor = true;
            // 
            // ucSetup1
            // 
            this.ucSetup1.Dock = DockStyle.Fill;
            this.ucSetup1.Location = new Point(0, 0);
            this.ucSetup1.Name = "ucSetup1";
            this.ucSetup1.Size = new Size(1000, 582);
            this.ucSetup1.TabIndex = 0;
            // 
            // tpDatabase
            // 
            this.tpDatabase.Location = new Point(4, 22);
            this.tpDatabase.Name = "tpDatabase";
            this.tpDatabase.Size = new Size(1000, 582);
            this.tpDatabase.TabIndex = 2;
            this.tpDatabase.Text = "Database";
            this.tpDatabase.UseVisualStyleBackColor = true;
            // 
            // tpRemoteFiles
            // 
            this.tpRemoteFiles.Location = new Point(4, 22);
            this.tpRemoteFiles.Name = "tpRemoteFiles";
            this.tpRemoteFiles.Size = new Size(1000, 582);
            this.tpRemoteFiles.TabIndex = 3;
            this.tpRemoteFiles.Text = "Remote Files";
            this.tpRemoteFiles.UseVisualStyleBackColor = true;
            // 
            // tpProperties
            // 
            this.tpProperties.Controls.Add(this.ucProperties1);
            this.tpProperties.Location = new Point(4, 22);
            this.tpProperties.Name = "tpProperties";
            this.tpProperties.Size = new Size(1000, 582);
            this.tpProperties.TabIndex = 4;
            this.tpProperties.Text = "Properties";
            this.tpProperties.UseVisualStyleBackColor = true;
            // 
            // ucProperties1
            // 
            this.ucProperties1.Dock = DockStyle.Fill;
            this.ucProperties1.Location = new Point(0, 0);
            this.ucProperties1.Name = "ucProperties1";
            this.ucProperties1.Size = new Size(1000, 582);
            this.ucProperties1.TabIndex = 0;
            // 
            // ssMain
            // 
            this.ssMain.AutoSize = false;
            this.ssMain.Items.AddRange(new ToolStripItem[] {
                bralaVo.tsslFile});
            this.ssMain.Location = new Point(0, 608);
            this.ssMain.Name = "ssMain";
            this.ssMain.Size = new Size(1008, 22);
            this.ssMain.TabIndex = 1;
            // 
            // tsslFile
            // 
            bralaVo.tsslFile.Name = "tsslFile";
            bralaVo.tsslFile.Size = new Size(993, 17);
            bralaVo.tsslFile.Spring = true;
            bralaVo.tsslFile.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tmrCheck
            // 
            this.tmrCheck.Interval = 1000;
            this.tmrCheck.Tick += new EventHandler(this.tmrCheck_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1008, 630);
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.ssMain);
            this.Name = "frmMain";
            this.Text = "Gateway";
            this.Load += new EventHandler(this.frmMain_Load);
            this.FormClosed += new FormClosedEventHandler(this.frmMain_FormClosed);
            this.tcMain.ResumeLayout(false);
            this.tpSetup.ResumeLayout(false);
            this.tpProperties.ResumeLayout(false);
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
