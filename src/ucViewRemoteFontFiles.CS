using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace bralaVo
{
    public class ucViewRemoteFontFiles : UserControl
    {
        public static ucViewRemoteFontFiles uc = null;

        private System.ComponentModel.IContainer components = null;
        private ImageList ilFontFiles;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbAdd;
        private TreeView tvRemoteFiles;
        private ToolStripButton tsbRemove;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbRefresh;

        public ucViewRemoteFontFiles()
        {
            InitializeComponent();
        }

        public void add(string fname, int attribute)
        {
            tvRemoteFiles.Nodes.Add(fname);
        }

        public void clear()
        {
            tvRemoteFiles.Nodes.Clear();
        }
        
        private delegate void addCallback(string fname, int attribute);
        private delegate void clearCallback();

        private void tsbAdd_Click(object sender, EventArgs e)
        {
            bralaVo.pGateway.loadDialog(OP.LOAD_REMOTE_BROWSE);
        }

        private void tsbRemove_Click(object sender, EventArgs e)
        {
            if (tvRemoteFiles.SelectedNode == null)
                return;

            string sPath = Path.Combine(piFiles.PATH_FILES + @"../fonts", tvRemoteFiles.SelectedNode.Text);
            try
            {
                piFiles.remoteDelete(sPath);

                tvRemoteFiles.SelectedNode.Remove();
            }
            catch
            {
            }
        }

        private void tsbRefresh_Click(object sender, EventArgs e)
        {
            string path = piFiles.PATH_FILES + @"../fonts";
            string[] al = Directory.GetFiles(path);

            tvRemoteFiles.Nodes.Clear();
            tvRemoteFiles.BeginUpdate();

            foreach (string s in al)
            {
                FileInfo fi = new FileInfo(s);
                tvRemoteFiles.Nodes.Add(Path.Combine("fonts", fi.Name), fi.Name, 0);
            }

            tvRemoteFiles.EndUpdate();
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
            this.ilFontFiles = new ImageList(this.components);
            this.toolStrip1 = new ToolStrip();
            this.tsbAdd = new ToolStripButton();
            this.tsbRemove = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsbRefresh = new ToolStripButton();
            this.tvRemoteFiles = new TreeView();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilFontFiles
            // 
            this.ilFontFiles.ColorDepth = ColorDepth.Depth32Bit;
            this.ilFontFiles.ImageSize = new Size(16, 16);
            this.ilFontFiles.TransparentColor = Color.Transparent;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tsbAdd,
                this.tsbRemove,
                this.toolStripSeparator1,
                this.tsbRefresh});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(400, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbAdd
            // 
            this.tsbAdd.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbAdd.Name = "tsbAdd";
            this.tsbAdd.Size = new Size(33, 22);
            this.tsbAdd.Text = "Add";
            this.tsbAdd.Click += new EventHandler(this.tsbAdd_Click);
            // 
            // tsbRemove
            // 
            this.tsbRemove.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbRemove.Name = "tsbRemove";
            this.tsbRemove.Size = new Size(54, 22);
            this.tsbRemove.Text = "Remove";
            this.tsbRemove.Click += new EventHandler(this.tsbRemove_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new Size(50, 22);
            this.tsbRefresh.Text = "Refresh";
            this.tsbRefresh.Click += new EventHandler(this.tsbRefresh_Click);
            // 
            // tvRemoteFiles
            // 
            this.tvRemoteFiles.Dock = DockStyle.Fill;
            this.tvRemoteFiles.HideSelection = false;
            this.tvRemoteFiles.ImageList = this.ilFontFiles;
            this.tvRemoteFiles.Location = new Point(0, 25);
            this.tvRemoteFiles.Name = "tvRemoteFiles";
            this.tvRemoteFiles.Size = new Size(400, 275);
            this.tvRemoteFiles.TabIndex = 1;
            // 
            // ucViewRemoteFontFiles
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tvRemoteFiles);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ucViewRemoteFontFiles";
            this.Size = new Size(400, 300);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
