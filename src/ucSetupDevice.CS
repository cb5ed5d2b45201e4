using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace bralaVo
{
    public class ucSetupDevice : UserControl
    {
        public const int II_DEVICE = 4;

        public const string FOLDER_VERSIONS = "Versions";
        public const string FOLDER_XML = "XML";
        public const string FOLDER_IMAGES = "Images";
        public const string FOLDER_SOUNDS = "Sounds";
        public const string FOLDER_DATABASE = "Database";
        public const string FOLDER_FONTS = "Fonts";

        private System.ComponentModel.IContainer components = null;
        private PropertyGrid pgDevice;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbDeviceConnect;
        private SplitContainer scSetupDeviceMain;
        private TabControl tcDevice;
        private TabPage tabParameters;
        private TabPage tabLocalView;
        private TabPage tabRemoteView;
        private SplitContainer scViewLocal;
        private TreeView tvCacheFiles;
        private ListBox lbCacheFiles;
        private ToolStripSeparator tssDevices;
        private ToolStripButton tsbDeviceAdd;
        private SplitContainer scViewRemote;
        private TreeView tvViewRemoteFolders;
        private ToolStripButton tsbDeviceRemove;
        private ToolStripButton tsiConnect;
        private ToolStripButton tsiDisconnect;
        private ImageList ilSetupDevice;
        private TreeView tvDevices;
        private ImageList ilTreeViewDevices;
        private Label lblViewRemoteWarning;

        public ucSetupDevice()
        {
            InitializeComponent();
        }

        private void ucSetupDevice_Load(object sender, EventArgs e)
        {
            scSetupDeviceMain.SplitterDistance = 300;
            scViewLocal.SplitterDistance = 250;

            pgDevice.SelectedObject = Properties.Settings.Default;

            for (int n = 0; n < Properties.Settings.Default.DeviceList.Count; n++)
            {
                string sPath = Properties.Settings.Default.DeviceList[n];
                if ((!(sPath == "")) && (sPath != null))
                {
                    TreeNode tn = tvDevices.Nodes.Add(sPath);
                    tn.ImageIndex = ilTreeViewDevices.Images.IndexOfKey("device");
                    tn.SelectedImageIndex = ilTreeViewDevices.Images.IndexOfKey("device");
                    tn.Tag = null;
                }
            }

            List<string> al = new List<string>();
            al.Add(FOLDER_XML);
            al.Add(FOLDER_VERSIONS);
            al.Add(FOLDER_IMAGES);
            al.Add(FOLDER_SOUNDS);
            al.Add(FOLDER_DATABASE);
            al.Add(FOLDER_FONTS);

            tvCacheFiles.ImageList = ilSetupDevice;
            tvCacheFiles.Nodes.Clear();
            foreach (string sDir in al)
            {
                TreeNode tn = tvCacheFiles.Nodes.Add(sDir);

                if (tn.Text != FOLDER_VERSIONS)
                {
                    tn.ImageIndex = ilSetupDevice.Images.IndexOfKey("dir");
                    tn.SelectedImageIndex = ilSetupDevice.Images.IndexOfKey("dir-open");
                }
                else
                {
                    tn.ImageIndex = ilSetupDevice.Images.IndexOfKey("triangle-right");
                    tn.SelectedImageIndex = ilSetupDevice.Images.IndexOfKey("triangle-right");
                    continue;
                }

                try
                {
                    foreach (string fName in Directory.GetFiles(piFiles.PATH_CACHE + tn.Text))
                    {
                        FileInfo fi = new FileInfo(fName);
                        TreeNode tnChild = tn.Nodes.Add(fi.Name);
                        tnChild.Name = fi.Name;
                        tnChild.ImageIndex = ilSetupDevice.Images.IndexOfKey("file");
                        tnChild.SelectedImageIndex = ilSetupDevice.Images.IndexOfKey("file");
                    }

                    if (tn.Nodes.Count == 0)
                    {
                        tn.ImageIndex = ilSetupDevice.Images.IndexOfKey("arrows-left");
                        tn.SelectedImageIndex = ilSetupDevice.Images.IndexOfKey("arrows-left");
                    }
                }
                catch
                {
                    bralaVo.Debug("ucSetupDevice_Load failed on file.");
                }
            }

            tvViewRemoteFolders.ImageList = ilSetupDevice;
            tvViewRemoteFolders.Nodes.Clear();
            foreach (string sDir in al)
            {
                TreeNode tn = tvViewRemoteFolders.Nodes.Add(sDir);
                tn.ImageIndex = ilSetupDevice.Images.IndexOfKey("dir");
                tn.SelectedImageIndex = ilSetupDevice.Images.IndexOfKey("dir-open");

                foreach (string sDevice in Properties.Settings.Default.DeviceList)
                {
                    TreeNode tnChild = tn.Nodes.Add(sDevice);
                    tnChild.ImageIndex = ilSetupDevice.Images.IndexOfKey("device");
                    tnChild.SelectedImageIndex = ilSetupDevice.Images.IndexOfKey("device");
                    tnChild.Tag = sDevice;
                }
            }

        }

        public List<string> getAllRemoteFolders()
        {
            List<string> l = new List<string>();
            int cntDevices = tvDevices.GetNodeCount(true);

            foreach (TreeNode tn in tvViewRemoteFolders.Nodes)
            {
                for (int n = 0; n < cntDevices; n++)
                {
                    if (n < tn.Nodes.Count)
                    {
                        if (tn.Nodes[n].Tag != null)
                        {
                            l.Add(tn.Nodes[n].Tag.ToString() + "|" + tn.Text);
                        }
                    }
                }
            }

            return l;
        }
        
        private void tsbDeviceConnect_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Save();
            bralaVo.pGateway.connectToServer();
        }

        private void pgDevice_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (bralaVo.DEBUG_GUI)
            {
                if (e.ChangedItem.Label == "TCP/IP Server URL")
                    bralaVo._debug("TCP/IP URL changed");
            }

            if (e.ChangedItem.Label == "Show Properties")
            {
                bralaVo.sendToScreen(OP.SCREEN_PROPERTIES);
            }
            
            pgDevice.Refresh();
        }

        private void ucSetupDevice_Paint(object sender, PaintEventArgs e)
        {
            updateToolStrip();
        }

        private void lbDevices_SelectedValueChanged(object sender, EventArgs e)
        {
            updateToolStrip();
        }

        private void updateToolStrip()
        {
            if (bralaVo.dbConnectionState() == ConnectionS3000.STATUS_ONLINE)
            {
                tsiConnect.Enabled = false;
                tsiDisconnect.Enabled = false;
            }
            else 
            { 
                tsiConnect.Enabled = true;
                tsiDisconnect.Enabled = false;
            }
        }

        private void tsbDeviceAdd_Click(object sender, EventArgs e)
        {
            bralaVo.pGateway.loadDialog(OP.LOAD_DEVICE_ADD, "");
        }

        private void tvCacheFiles_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bralaVo.Debug("TORVARIX debug: 3:tvCacheFiles_AfterSelect called");
            if (e.Node.Parent == null)
            {
                bralaVo.tsslFile.Text = "";
                return;
            }

            string fname = e.Node.Parent.Text + "\\" + e.Node.Text;
            bralaVo.tsslFile.Text = fname;
        }

        private void tvDevices_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Text == "Devices")
            {
                tsbDeviceRemove.Enabled = false;
                tsiDisconnect.Enabled = false;
            }
            else
            {
                tsbDeviceRemove.Enabled = true;
                tsiDisconnect.Enabled = false;
            }

            Properties.Settings.Default.TCPIP_Server_URL = e.Node.Text;
        }

        private void ucSetupDevice_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                tvDevices.Nodes.Clear();
                ucSetupDevice_Load(this, new EventArgs());
            }
        }

        private void tsbDeviceRemove_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.DeviceList.Remove(tvDevices.SelectedNode.Text);
            tvDevices.SelectedNode.Remove();

            bralaVo.updateViewFolders();
        }

        private void tvViewRemoteFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if ((tvViewRemoteFolders.SelectedNode != null) && (tvViewRemoteFolders.SelectedNode.Tag != null))
                bralaVo.loadViewDevice(tvViewRemoteFolders.SelectedNode.Tag.ToString());
        }

        private void tcDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tcDevice.SelectedIndex == 2)
            {
                bralaVo.loadViewDevice("");
            }

            updateToolStrip();
        }

        private void pgDevice_Click(object sender, EventArgs e)
        {
            bralaVo.sendToScreen(OP.SCREEN_PROPERTIES);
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
            this.toolStrip1 = new ToolStrip();
            this.tsbDeviceConnect = new ToolStripButton();
            this.tssDevices = new ToolStripSeparator();
            this.tsbDeviceAdd = new ToolStripButton();
            this.tsbDeviceRemove = new ToolStripButton();
            this.tsiConnect = new ToolStripButton();
            this.tsiDisconnect = new ToolStripButton();
            this.scSetupDeviceMain = new SplitContainer();
            this.tvDevices = new TreeView();
            this.ilTreeViewDevices = new ImageList(this.components);
            this.tcDevice = new TabControl();
            this.tabParameters = new TabPage();
            this.pgDevice = new PropertyGrid();
            this.tabLocalView = new TabPage();
            this.scViewLocal = new SplitContainer();
            this.tvCacheFiles = new TreeView();
            this.lbCacheFiles = new ListBox();
            this.tabRemoteView = new TabPage();
            this.scViewRemote = new SplitContainer();
            this.tvViewRemoteFolders = new TreeView();
            this.lblViewRemoteWarning = new Label();
            this.ilSetupDevice = new ImageList(this.components);
            this.toolStrip1.SuspendLayout();
            this.scSetupDeviceMain.Panel1.SuspendLayout();
            this.scSetupDeviceMain.Panel2.SuspendLayout();
            this.scSetupDeviceMain.SuspendLayout();
            this.tcDevice.SuspendLayout();
            this.tabParameters.SuspendLayout();
            this.tabLocalView.SuspendLayout();
            this.scViewLocal.Panel1.SuspendLayout();
            this.scViewLocal.Panel2.SuspendLayout();
            this.scViewLocal.SuspendLayout();
            this.tabRemoteView.SuspendLayout();
            this.scViewRemote.Panel1.SuspendLayout();
            this.scViewRemote.Panel2.SuspendLayout();
            this.scViewRemote.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tsbDeviceConnect,
                this.tssDevices,
                this.tsbDeviceAdd,
                this.tsbDeviceRemove,
                this.tsiConnect,
                this.tsiDisconnect});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(700, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbDeviceConnect
            // 
            this.tsbDeviceConnect.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbDeviceConnect.Name = "tsbDeviceConnect";
            this.tsbDeviceConnect.Size = new Size(100, 22);
            this.tsbDeviceConnect.Text = "Save and Connect";
            this.tsbDeviceConnect.Click += new EventHandler(this.tsbDeviceConnect_Click);
            // 
            // tssDevices
            // 
            this.tssDevices.Name = "tssDevices";
            this.tssDevices.Size = new Size(6, 25);
            // 
            // tsbDeviceAdd
            // 
            this.tsbDeviceAdd.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbDeviceAdd.Name = "tsbDeviceAdd";
            this.tsbDeviceAdd.Size = new Size(70, 22);
            this.tsbDeviceAdd.Text = "Add Device";
            this.tsbDeviceAdd.Click += new EventHandler(this.tsbDeviceAdd_Click);
            // 
            // tsbDeviceRemove
            // 
            this.tsbDeviceRemove.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbDeviceRemove.Enabled = false;
            this.tsbDeviceRemove.Name = "tsbDeviceRemove";
            this.tsbDeviceRemove.Size = new Size(90, 22);
            this.tsbDeviceRemove.Text = "Remove Device";
            this.tsbDeviceRemove.Click += new EventHandler(this.tsbDeviceRemove_Click);
            // 
            // tsiConnect
            // 
            this.tsiConnect.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsiConnect.Name = "tsiConnect";
            this.tsiConnect.Size = new Size(56, 22);
            this.tsiConnect.Text = "Connect";
            // 
            // tsiDisconnect
            // 
            this.tsiDisconnect.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsiDisconnect.Enabled = false;
            this.tsiDisconnect.Name = "tsiDisconnect";
            this.tsiDisconnect.Size = new Size(70, 22);
            this.tsiDisconnect.Text = "Disconnect";
            // 
            // scSetupDeviceMain
            // 
            this.scSetupDeviceMain.Dock = DockStyle.Fill;
            this.scSetupDeviceMain.Location = new Point(0, 25);
            this.scSetupDeviceMain.Name = "scSetupDeviceMain";
            this.scSetupDeviceMain.Panel1.Controls.Add(this.tvDevices);
            this.scSetupDeviceMain.Panel2.Controls.Add(this.tcDevice);
            this.scSetupDeviceMain.Size = new Size(700, 425);
            this.scSetupDeviceMain.SplitterDistance = 300;
            this.scSetupDeviceMain.TabIndex = 1;
            // 
            // tvDevices
            // 
            this.tvDevices.Dock = DockStyle.Fill;
            this.tvDevices.HideSelection = false;
            this.tvDevices.ImageList = this.ilTreeViewDevices;
            this.tvDevices.Location = new Point(0, 0);
            this.tvDevices.Name = "tvDevices";
            this.tvDevices.Size = new Size(300, 425);
            this.tvDevices.TabIndex = 0;
            this.tvDevices.AfterSelect += new TreeViewEventHandler(this.tvDevices_AfterSelect);
            // 
            // ilTreeViewDevices
            // 
            this.ilTreeViewDevices.ColorDepth = ColorDepth.Depth32Bit;
            this.ilTreeViewDevices.ImageSize = new Size(16, 16);
            this.ilTreeViewDevices.TransparentColor = Color.Transparent;
            this.ilTreeViewDevices.Images.Add("device", new Bitmap(16, 16));
            // 
            // tcDevice
            // 
            this.tcDevice.Controls.Add(this.tabParameters);
            this.tcDevice.Controls.Add(this.tabLocalView);
            this.tcDevice.Controls.Add(this.tabRemoteView);
            this.tcDevice.Dock = DockStyle.Fill;
            this.tcDevice.Location = new Point(0, 0);
            this.tcDevice.Name = "tcDevice";
            this.tcDevice.SelectedIndex = 0;
            this.tcDevice.Size = new Size(396, 425);
            this.tcDevice.TabIndex = 0;
            this.tcDevice.SelectedIndexChanged += new EventHandler(this.tcDevice_SelectedIndexChanged);
            // 
            // tabParameters
            // 
            this.tabParameters.Controls.Add(this.pgDevice);
            this.tabParameters.Location = new Point(4, 22);
            this.tabParameters.Name = "tabParameters";
            this.tabParameters.Padding = new Padding(3);
            this.tabParameters.Size = new Size(388, 399);
            this.tabParameters.TabIndex = 0;
            this.tabParameters.Text = "Parameters";
            this.tabParameters.UseVisualStyleBackColor = true;
            // 
            // pgDevice
            // 
            this.pgDevice.Dock = DockStyle.Fill;
            this.pgDevice.Location = new Point(3, 3);
            this.pgDevice.Name = "pgDevice";
            this.pgDevice.Size = new Size(382, 393);
            this.pgDevice.TabIndex = 0;
            this.pgDevice.PropertyValueChanged += new PropertyValueChangedEventHandler(this.pgDevice_PropertyValueChanged);
            this.pgDevice.Click += new EventHandler(this.pgDevice_Click);
            // 
            // tabLocalView
            // 
            this.tabLocalView.Controls.Add(this.scViewLocal);
            this.tabLocalView.Location = new Point(4, 22);
            this.tabLocalView.Name = "tabLocalView";
            this.tabLocalView.Padding = new Padding(3);
            this.tabLocalView.Size = new Size(388, 399);
            this.tabLocalView.TabIndex = 1;
            this.tabLocalView.Text = "Local View";
            this.tabLocalView.UseVisualStyleBackColor = true;
            // 
            // scViewLocal
            // 
            this.scViewLocal.Dock = DockStyle.Fill;
            this.scViewLocal.Location = new Point(3, 3);
            this.scViewLocal.Name = "scViewLocal";
            this.scViewLocal.Panel1.Controls.Add(this.tvCacheFiles);
            this.scViewLocal.Panel2.Controls.Add(this.lbCacheFiles);
            this.scViewLocal.Size = new Size(382, 393);
            this.scViewLocal.SplitterDistance = 250;
            this.scViewLocal.TabIndex = 0;
            // 
            // tvCacheFiles
            // 
            this.tvCacheFiles.Dock = DockStyle.Fill;
            this.tvCacheFiles.HideSelection = false;
            this.tvCacheFiles.ImageList = this.ilSetupDevice;
            this.tvCacheFiles.Location = new Point(0, 0);
            this.tvCacheFiles.Name = "tvCacheFiles";
            this.tvCacheFiles.Size = new Size(250, 393);
            this.tvCacheFiles.TabIndex = 0;
            this.tvCacheFiles.AfterSelect += new TreeViewEventHandler(this.tvCacheFiles_AfterSelect);
            // 
            // lbCacheFiles
            // 
            this.lbCacheFiles.Dock = DockStyle.Fill;
            this.lbCacheFiles.FormattingEnabled = true;
            this.lbCacheFiles.Location = new Point(0, 0);
            this.lbCacheFiles.Name = "lbCacheFiles";
            this.lbCacheFiles.Size = new Size(128, 393);
            this.lbCacheFiles.TabIndex = 0;
            // 
            // tabRemoteView
            // 
            this.tabRemoteView.Controls.Add(this.scViewRemote);
            this.tabRemoteView.Location = new Point(4, 22);
            this.tabRemoteView.Name = "tabRemoteView";
            this.tabRemoteView.Padding = new Padding(3);
            this.tabRemoteView.Size = new Size(388, 399);
            this.tabRemoteView.TabIndex = 2;
            this.tabRemoteView.Text = "Remote View";
            this.tabRemoteView.UseVisualStyleBackColor = true;
            // 
            // scViewRemote
            // 
            this.scViewRemote.Dock = DockStyle.Fill;
            this.scViewRemote.Location = new Point(3, 3);
            this.scViewRemote.Name = "scViewRemote";
            this.scViewRemote.Panel1.Controls.Add(this.tvViewRemoteFolders);
            this.scViewRemote.Panel2.Controls.Add(this.lblViewRemoteWarning);
            this.scViewRemote.Size = new Size(382, 393);
            this.scViewRemote.SplitterDistance = 200;
            this.scViewRemote.TabIndex = 0;
            // 
            // tvViewRemoteFolders
            // 
            this.tvViewRemoteFolders.Dock = DockStyle.Fill;
            this.tvViewRemoteFolders.HideSelection = false;
            this.tvViewRemoteFolders.ImageList = this.ilSetupDevice;
            this.tvViewRemoteFolders.Location = new Point(0, 0);
            this.tvViewRemoteFolders.Name = "tvViewRemoteFolders";
            this.tvViewRemoteFolders.Size = new Size(200, 393);
            this.tvViewRemoteFolders.TabIndex = 0;
            this.tvViewRemoteFolders.AfterSelect += new TreeViewEventHandler(this.tvViewRemoteFolders_AfterSelect);
            // 
            // lblViewRemoteWarning
            // 
            this.lblViewRemoteWarning.Dock = DockStyle.Fill;
            this.lblViewRemoteWarning.Location = new Point(0, 0);
            this.lblViewRemoteWarning.Name = "lblViewRemoteWarning";
            this.lblViewRemoteWarning.Size = new Size(178, 393);
            this.lblViewRemoteWarning.TabIndex = 0;
            this.lblViewRemoteWarning.Text = "Select a device to view its remote files.";
            this.lblViewRemoteWarning.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // ilSetupDevice
            // 
            this.ilSetupDevice.ColorDepth = ColorDepth.Depth32Bit;
            this.ilSetupDevice.ImageSize = new Size(16, 16);
            this.ilSetupDevice.TransparentColor = Color.Transparent;
            foreach (string key in new string[] { "dir", "dir-open", "file", "triangle-right", "device", "arrows-left" })
                this.ilSetupDevice.Images.Add(key, new Bitmap(16, 16));
            // 
            // ucSetupDevice
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.scSetupDeviceMain);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ucSetupDevice";
            this.Size = new Size(700, 450);
            this.Load += new EventHandler(this.ucSetupDevice_Load);
            this.Paint += new PaintEventHandler(this.ucSetupDevice_Paint);
            this.VisibleChanged += new EventHandler(this.ucSetupDevice_VisibleChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.scSetupDeviceMain.Panel1.ResumeLayout(false);
            this.scSetupDeviceMain.Panel2.ResumeLayout(false);
            this.scSetupDeviceMain.ResumeLayout(false);
            this.tcDevice.ResumeLayout(false);
            this.tabParameters.ResumeLayout(false);
            this.tabLocalView.ResumeLayout(false);
            this.scViewLocal.Panel1.ResumeLayout(false);
            this.scViewLocal.Panel2.ResumeLayout(false);
            this.scViewLocal.ResumeLayout(false);
            this.tabRemoteView.ResumeLayout(false);
            this.scViewRemote.Panel1.ResumeLayout(false);
            this.scViewRemote.Panel2.ResumeLayout(false);
            this.scViewRemote.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
