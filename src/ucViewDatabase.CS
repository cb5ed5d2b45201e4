using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace bralaVo
{
    public class ucViewDatabase : UserControl
    {
        public static ucViewDatabase uc = null;

        public const int RELOAD_WIP = 1;
        public const int RELOAD_HISTORY = 2;
        public const int RELOAD_IDLE = 3;
        public const int RELOAD_WIP_WAIT = 4;
        public const int RELOAD_HISTORY_WAIT = 5;

        public static bool clearDB = false; 

        public object lockReloadMode = new object();
        public int _reloadMode = RELOAD_IDLE;
        public int reloadMode
        {
            get
            { 
                lock (lockReloadMode)
                {
                    return _reloadMode;
                }
            }
            set
            {
                lock (lockReloadMode)
                {
                    _reloadMode = value;
                }
            }
        }
        // Reload Thread
        private Thread reloadThread;

        public static string PIDB_CONNECTION_STRING = "Data Source=" + piFiles.PATH_DATA + "pidb.sdf; Persist Security Info=False";
        public const string TABLE_WIP = "WIP";
        public const string TABLE_HISTORY = "History";

        public string lastError = "";
        public string filterString = "";
        private DataSet dsMain;
        public ushort cPage = 1;
        public ushort cPageSize = 25;
        public ushort recordCount = 0;
        bool doneInit = false;

        private System.ComponentModel.IContainer components = null;
        private ToolStrip toolStrip1;
        private ToolStripComboBox tscbTable;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripStatusLabel sstxtCount;
        private ToolStripStatusLabel tsslPage;
        private ToolStripSplitButton tsbtnFirstPage;
        private StatusStrip ssDatagrid;
        private ToolStripSplitButton tsbtnPreviousPage;
        private ToolStripStatusLabel sstxtXofY;
        private ToolStripSplitButton tsbtnNextPage;
        private ToolStripSplitButton tsbtnLastPage;
        private DataGridView dgvMain;
        private ToolStripButton tsbReset;
        private ListBox lbFilterVals;
        private ToolStripButton tsbRemoveFilter;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripTextBox tstxtFilter;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton tsbUpdateGrid;

        public ucViewDatabase()
        {
            InitializeComponent();
        }

        // This function loads the data using a separate thread
        private void manageReload()
        {
            //a not very good way to give this thread time to set
            //opi-data-engine state
            Thread.Sleep(1000);

            while (true)
            {
                if (!cpHub.isConnected())
                {
                    Thread.Sleep(500);
                    continue;
                }

                switch (reloadMode)
                {
                    case RELOAD_WIP:
                        reloadHubDataTable(TABLE_WIP);
                        reloadMode = RELOAD_WIP_WAIT;
                        break;

                    case RELOAD_HISTORY:
                        reloadHubDataTable(TABLE_HISTORY);
                        reloadMode = RELOAD_HISTORY_WAIT;
                        break;

                    case RELOAD_WIP_WAIT:
                        for (int n = 0; n < 10; n++)
                        {
                            while (piFiles.requestedFileListReceived == false)
                            {
                                Thread.Sleep(200);
                                continue;
                            }
                        }

                        reloadMode = RELOAD_HISTORY;
                        Thread.Sleep(500);
                        break;

                    case RELOAD_HISTORY_WAIT:
                        for (int n = 0; n < 10; n++)
                        {
                            while (piFiles.requestedFileListReceived == false)
                            {
                                Thread.Sleep(200);
                                continue;
                            }
                        }
                    
                        reloadMode = RELOAD_WIP;
                        Thread.Sleep(500);
                        break;

                    default:
                        Thread.Sleep(300);
                        break;
                }
            }
        }

        public void setItemOrder(piDataBubble db)
        {
            piData.setItemOrder(ref dsMain, db);
        }


        public bool isItems()      
        {
            if (database.GetCount(TABLE_WIP) != 0)
                return false;

            if (database.GetCount(TABLE_HISTORY) != 0)
                return false;

            return true;
        }

        public void addDB(piDataBubble db)      
        {
            piData.addDB(ref dsMain, ref db);
        }
        
        public void addDBs(List<piDataBubble> dbs, string table)
        {
            int count = database.GetCount(table);

            cPage = 1;
            recordCount = ushort.Parse(count.ToString());

            if (database.CurrentTable == TABLE_WIP)
            {
                dgvMain.Columns.Clear();
            }
            if (database.CurrentTable == TABLE_HISTORY)
            {
                dgvMain.Columns.Clear();
            }

            foreach (piDataBubble db in dbs)
            {
                addDB(db);
            }
        }

        public void refreshGrid()
        {
            // unbind first: addDBs clears the columns, and binding the same set again makes none
            dgvMain.DataSource = null;
            dgvMain.DataSource = dsMain;
            dgvMain.DataMember = database.CurrentTable;

            updateStatus();
        }

        private void createGatewayTables()
        {
            createWIP();
            createHistory();
        }

        public void resetGrid()
        {
            // populate the datagrid with data
            reloadDataSet();

            // set DataSource and DataMember property values
            dgvMain.DataSource = dsMain;
            dgvMain.DataMember = database.CurrentTable;

            // update the status bar
            updateStatus();
        }

        private void reloadDataSet(string table)
        {

            if (table == TABLE_WIP)
            {
                dgvMain.Columns.Clear();
            }
            else
            {
                if (table == TABLE_HISTORY)
                {
                    dgvMain.Columns.Clear();
                }
            }
        }


        private void reloadDataSet()
        {
            dsMain = bralaVo.getDataSetLocal(database.CurrentTable, filterString);
        }

        private bool dbExecute(string sql)
        {
            try
            {
                using (SQLiteConnection conn = database.GetDatabase().open())
                    new SQLiteCommand(sql, conn).ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                Gateway.debugError(sql + ": " + lastError);
                return false;
            }
        }

        private List<string> getUniqueList(string columnName)
        {
            DataSet dstemp = new DataSet();

            List<string> srlist = new List<string>();
            string sql = "SELECT DISTINCT CAST(" + columnName + " AS NCHAR) FROM " + database.CurrentTable;
            try
            {
                using (SQLiteConnection conn = database.GetDatabase().open())
                    new SQLiteDataAdapter(sql, conn).Fill(dstemp);
                foreach (DataRow dr in dstemp.Tables[0].Rows)
                    srlist.Add("" + dr[0]);
            }
            catch (Exception e)
            {
                lastError = e.Message;
            }
            return srlist;
        }

        private bool tableExists(string table)
        {
            try
            {
                using (SQLiteConnection conn = database.GetDatabase().open())
                {
                    SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @table", conn);
                    cmd.Parameters.AddWithValue("@table", table);
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception e)
            {
                lastError = e.Message;
                return false;
            }
        }

        private bool dropTable(string table)
        {
            DialogResult ds;
            ds = MessageBox.Show("Are you sure you want to drop the " + table + " table?",
                "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            if (ds != DialogResult.OK)
                return false;

            if (!dbExecute("DROP TABLE " + table))
            {
                return false;
            }
            return true;
        }

        private bool clearTable(string table)
        {
            // confirm
            DialogResult ds;
            ds = MessageBox.Show("Are you sure you want to clear the " + table + " table?",
                "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            if (ds != DialogResult.OK)
                return false;

            Database db = database.GetDatabase();
            if (!dbExecute("DELETE FROM " + table))
            {

                return false;
            }
            return true;
        }

        private string getCreateTableColumns()
        {
            string s = "";
            s += "(DB_Index              VARCHAR(255),";
            s += "DB_AssetID             VARCHAR(255),";
            s += "DB_WONumber            VARCHAR(255),";
            s += "DB_WOActionCode        VARCHAR(255),";
            s += "DB_WOActionDescription VARCHAR(255),";
            s += "DB_WOActionR1          VARCHAR(255),";
            s += "DB_WOActionR2          VARCHAR(255),";
            s += "DB_WOStatus            VARCHAR(5),";
            s += "DB_User                VARCHAR(255),";
            s += "DB_Location            VARCHAR(255),";
            s += "DB_Device              VARCHAR(255),";
            s += "DB_Mode                VARCHAR(255),";
            s += "DB_TimeStart           datetime, ";
            s += "DB_TimeEnd             datetime, ";
            s += "DB_TimeTotal           VARCHAR(255),";
            s += "DB_Sync                int,";
            s += "DB_Hits                int,";
            s += "DB_O_WOStatus          VARCHAR(5),";
            s += "DB_O_User              VARCHAR(255),";
            s += "DB_O_Location          VARCHAR(255),";
            s += "DB_O_Mode              VARCHAR(255),";
            s += "DB_O_Values            VARCHAR(255),";
            s += "DB_Message             VARCHAR(255))";
            return s;
        }

        private bool createWIP()
        {
            if (tableExists(TABLE_WIP) == true)
                return true;

            string s = getCreateTableColumns();

            string sql = "CREATE TABLE WIP " + s;

            if (!dbExecute(sql))
            {
                return false;
            }


            return true;
        }

        private bool createHistory()
        {
            if (tableExists(TABLE_HISTORY) == true)
                return true;

            string s = getCreateTableColumns();

            string sql = "CREATE TABLE History " + s;

            if (!dbExecute(sql))
            {
                return false;
            }

            return true;
        }

        private void tsbRefresh_Click(object sender, EventArgs e)
        {
            resetGrid();
        }

        public void replaceRecords(List<piDataBubble> dbs, string table, ushort page, ushort recordCount)
        {
            if (dbs == null)
            {
                return;
            }
            
            DataSet dbLocal = bralaVo.getDataSetLocal(table, "");
            if (dbLocal == null)
            {
                return;
            }

            if (page == 0)
            {
                foreach (DataRow drLocal in dbLocal.Tables[0].Rows)
                {
                    drLocal.Delete();
                }

            }
            foreach (piDataBubble dbNew in dbs)
            {
                // look for Asset in the downloaded file
                bralaVo._debug("finding PIDB Asset in '" + table + "':" + dbNew.AssetID);
                DataRow[] drFound = dbLocal.Tables[0].Select("DB_AssetID = '" + ("" + dbNew.AssetID).Replace("'", "''") + "'");
                DataRow drLocal = (drFound.Length > 0) ? drFound[0] : null;
                if (drLocal == null)
                {
                    // if not found, add it below
                }
                else
                {
                    // if found, delete
                    drLocal.Delete();
                }

                dbLocal.Tables[0].Rows.Add(dbNew.index, dbNew.AssetID, dbNew.WONumber, dbNew.WOActionCode, dbNew.WOActionDescription, dbNew.WOActionR1, dbNew.WOActionR2, dbNew.WOStatus, dbNew.User, dbNew.Location, dbNew.Device, dbNew.Mode, dbNew.TimeStart, dbNew.TimeEnd, dbNew.TimeTotal.ToString(), dbNew.Sync, dbNew.index, dbNew.OO.WOStatus, dbNew.OO.User, dbNew.OO.Location, dbNew.OO.Mode, "", "");
            }
            database.Update(dbLocal, table);

            // set the cPageSize around recordCount / cPage
            if (page != 0) if (cPage != page) return;
            cPage = page;
            cPageSize = 25;
            this.recordCount = recordCount;
        }

        public void updateStatus()
        {
            // let's update the page size too
            ushort pageSize;
            if (ushort.TryParse(tstxtFilter.Text, out pageSize) && pageSize > 0)
                cPageSize = pageSize;

            sstxtCount.Text = String.Format("{0:#,#} record(s)", recordCount);
            sstxtXofY.Text = String.Format("showing {0:#,#}-{1:#,#} of {2:#,#}", Math.Max(1, (cPage - 1) * cPageSize + 1), Math.Min(recordCount, cPage * cPageSize), recordCount);
            sstxtCount.Visible = sstxtXofY.Visible = tsslPage.Visible = false;
            tsbtnFirstPage.Enabled = (cPage > 1) ? true : false;
            tsbtnPreviousPage.Enabled = (cPage > 1) ? true : false;
            tsbtnNextPage.Enabled = (Math.Min(recordCount, cPage * cPageSize) == recordCount) ? false : true;
            tsbtnLastPage.Enabled = (Math.Min(recordCount, cPage * cPageSize) == recordCount) ? false : true;
        }

        private void reloadHubDataTable(string table)
        {

            // let's wait for start_receiving data to come in
            if (piFiles.requestedFileListReceived == false)
                return;
            
            if (!cpHub.isOperational())
                return;
        }

        private void reloadAllDataFromHub()
        {
            reloadHubDataTable(TABLE_WIP);
            reloadHubDataTable(TABLE_HISTORY);
            reloadHubDataTable(piData.TABLE_LOCAL_DIARY);
            reloadHubDataTable(piData.TABLE_LOCAL_OVERHEAD);
        }

        private void tsbtnFirstPage_ButtonClick(object sender, EventArgs e)
        {
            cPage = 1;
            updateStatus();
            if (reloadMode == RELOAD_IDLE)
            {
                reloadMode = RELOAD_WIP;
            }
        }

        private void tsbtnPreviousPage_ButtonClick(object sender, EventArgs e)
        {
            recordCount = (recordCount < 25) ? (ushort)25 : recordCount;
            cPage = (cPage > 1) ? --cPage : (ushort)1;
            updateStatus();
            if (reloadMode == RELOAD_IDLE)
            {
                reloadMode = RELOAD_WIP;
            }
        }

        private void tsbtnNextPage_ButtonClick(object sender, EventArgs e)
        {
            recordCount = (recordCount < 25) ? (ushort)25 : recordCount;
            cPage = ((Math.Min(recordCount, cPage * cPageSize) == recordCount) ? cPage : ++cPage);
            updateStatus();
            if (reloadMode == RELOAD_IDLE)
            {
                reloadMode = RELOAD_WIP;
            }
        }

        private void tsbtnLastPage_ButtonClick(object sender, EventArgs e)
        {
            recordCount = (recordCount < 25) ? (ushort)25 : recordCount;
            cPage = (ushort)Math.Ceiling(recordCount / 25.0);
            updateStatus();
            if (reloadMode == RELOAD_IDLE)
            {
                reloadMode = RELOAD_WIP;
            }
        }

        private void tscbTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (tscbTable.SelectedIndex)
            {
                case 0:
                    database.CurrentTable = database.PrimaryDiaryTable;
                    break;
                case 1:
                    database.CurrentTable = piData.TABLE_LOCAL_DIARY;
                    break;
                case 2:
                    database.CurrentTable = piData.TABLE_LOCAL_OVERHEAD;
                    break;
            }
            if (reloadMode == RELOAD_IDLE)
                resetGrid();
        }

        public void init()
        {
            createGatewayTables();
            resetGrid();

            if (doneInit)
                return;
            doneInit = true;
            reloadThread = new Thread(manageReload);
            reloadThread.IsBackground = true;
            reloadThread.Start();
        }

        private void dgvMain_Paint(object sender, PaintEventArgs e)
        {
            checkSize();
        }

        private bool checkSize()
        {
            if (dgvMain.Columns.Count > 0)
            {
                dgvMain.Columns[0].Width = ((int)(dgvMain.Width * 18.0 / 20.0));
                return true;
            }

            return false;
        }

        private void dgvMain_Resize(object sender, EventArgs e)
        {
            checkSize();
        }

        private void dgvMain_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (reloadMode == RELOAD_IDLE)
            {
                lbFilterVals.Items.Clear();
                updateStatus();
                resetGrid();
            }
        }

        private void tsbReset_Click(object sender, EventArgs e)
        {
            lbFilterVals.Items.Clear();
            resetGrid();
        }

        private void lbFilterVals_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateStatus();
            resetGrid();
        }

        private void dgvMain_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            if (this.dgvMain.Columns.Count > 8)
            {
                this.dgvMain.Columns[8].FillWeight = 300;
            }
        }

        private void tsbRemoveFilter_Click(object sender, EventArgs e)
        {
            tstxtFilter.Text = "";
        }

        private void dgvMain_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            checkSize();
        }

        private void tsbUpdateGrid_Click(object sender, EventArgs e)
        {
            resetGrid();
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
            this.toolStrip1 = new ToolStrip();
            this.tscbTable = new ToolStripComboBox();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsbReset = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.tstxtFilter = new ToolStripTextBox();
            this.tsbRemoveFilter = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.tsbUpdateGrid = new ToolStripButton();
            this.ssDatagrid = new StatusStrip();
            this.tsbtnFirstPage = new ToolStripSplitButton();
            this.tsbtnPreviousPage = new ToolStripSplitButton();
            this.tsslPage = new ToolStripStatusLabel();
            this.tsbtnNextPage = new ToolStripSplitButton();
            this.tsbtnLastPage = new ToolStripSplitButton();
            this.sstxtXofY = new ToolStripStatusLabel();
            this.sstxtCount = new ToolStripStatusLabel();
            this.dgvMain = new DataGridView();
            this.lbFilterVals = new ListBox();
            this.toolStrip1.SuspendLayout();
            this.ssDatagrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tscbTable,
                this.toolStripSeparator1,
                this.tsbReset,
                this.toolStripSeparator2,
                this.tstxtFilter,
                this.tsbRemoveFilter,
                this.toolStripSeparator3,
                this.tsbUpdateGrid});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(700, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tscbTable
            // 
            this.tscbTable.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tscbTable.Items.AddRange(new object[] {
                "Diary",
                "Local Diary",
                "Local Overhead"});
            this.tscbTable.Name = "tscbTable";
            this.tscbTable.Size = new Size(121, 25);
            this.tscbTable.SelectedIndexChanged += new EventHandler(this.tscbTable_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // tsbReset
            // 
            this.tsbReset.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbReset.Name = "tsbReset";
            this.tsbReset.Size = new Size(39, 22);
            this.tsbReset.Text = "Reset";
            this.tsbReset.Click += new EventHandler(this.tsbReset_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 25);
            // 
            // tstxtFilter
            // 
            this.tstxtFilter.Name = "tstxtFilter";
            this.tstxtFilter.Size = new Size(100, 25);
            // 
            // tsbRemoveFilter
            // 
            this.tsbRemoveFilter.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbRemoveFilter.Name = "tsbRemoveFilter";
            this.tsbRemoveFilter.Size = new Size(80, 22);
            this.tsbRemoveFilter.Text = "Remove Filter";
            this.tsbRemoveFilter.Click += new EventHandler(this.tsbRemoveFilter_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(6, 25);
            // 
            // tsbUpdateGrid
            // 
            this.tsbUpdateGrid.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbUpdateGrid.Name = "tsbUpdateGrid";
            this.tsbUpdateGrid.Size = new Size(49, 22);
            this.tsbUpdateGrid.Text = "Update";
            this.tsbUpdateGrid.Click += new EventHandler(this.tsbUpdateGrid_Click);
            // 
            // ssDatagrid
            // 
            this.ssDatagrid.Items.AddRange(new ToolStripItem[] {
                this.tsbtnFirstPage,
                this.tsbtnPreviousPage,
                this.tsslPage,
                this.tsbtnNextPage,
                this.tsbtnLastPage,
                this.sstxtXofY,
                this.sstxtCount});
            this.ssDatagrid.Location = new Point(0, 428);
            this.ssDatagrid.Name = "ssDatagrid";
            this.ssDatagrid.Size = new Size(700, 22);
            this.ssDatagrid.TabIndex = 3;
            this.ssDatagrid.Text = "ssDatagrid";
            // 
            // tsbtnFirstPage
            // 
            this.tsbtnFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbtnFirstPage.Name = "tsbtnFirstPage";
            this.tsbtnFirstPage.Size = new Size(36, 20);
            this.tsbtnFirstPage.Text = "<<";
            this.tsbtnFirstPage.ButtonClick += new EventHandler(this.tsbtnFirstPage_ButtonClick);
            // 
            // tsbtnPreviousPage
            // 
            this.tsbtnPreviousPage.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbtnPreviousPage.Name = "tsbtnPreviousPage";
            this.tsbtnPreviousPage.Size = new Size(30, 20);
            this.tsbtnPreviousPage.Text = "<";
            this.tsbtnPreviousPage.ButtonClick += new EventHandler(this.tsbtnPreviousPage_ButtonClick);
            // 
            // tsslPage
            // 
            this.tsslPage.Name = "tsslPage";
            this.tsslPage.Size = new Size(33, 17);
            this.tsslPage.Text = "Page";
            // 
            // tsbtnNextPage
            // 
            this.tsbtnNextPage.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbtnNextPage.Name = "tsbtnNextPage";
            this.tsbtnNextPage.Size = new Size(30, 20);
            this.tsbtnNextPage.Text = ">";
            this.tsbtnNextPage.ButtonClick += new EventHandler(this.tsbtnNextPage_ButtonClick);
            // 
            // tsbtnLastPage
            // 
            this.tsbtnLastPage.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbtnLastPage.Name = "tsbtnLastPage";
            this.tsbtnLastPage.Size = new Size(36, 20);
            this.tsbtnLastPage.Text = ">>";
            this.tsbtnLastPage.ButtonClick += new EventHandler(this.tsbtnLastPage_ButtonClick);
            // 
            // sstxtXofY
            // 
            this.sstxtXofY.Name = "sstxtXofY";
            this.sstxtXofY.Size = new Size(0, 17);
            // 
            // sstxtCount
            // 
            this.sstxtCount.Name = "sstxtCount";
            this.sstxtCount.Size = new Size(0, 17);
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.Dock = DockStyle.Fill;
            this.dgvMain.Location = new Point(0, 25);
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            this.dgvMain.Size = new Size(550, 403);
            this.dgvMain.TabIndex = 1;
            this.dgvMain.ColumnAdded += new DataGridViewColumnEventHandler(this.dgvMain_ColumnAdded);
            this.dgvMain.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.dgvMain_ColumnHeaderMouseClick);
            this.dgvMain.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dgvMain_RowsAdded);
            this.dgvMain.Paint += new PaintEventHandler(this.dgvMain_Paint);
            this.dgvMain.Resize += new EventHandler(this.dgvMain_Resize);
            // 
            // lbFilterVals
            // 
            this.lbFilterVals.Dock = DockStyle.Right;
            this.lbFilterVals.FormattingEnabled = true;
            this.lbFilterVals.Location = new Point(550, 25);
            this.lbFilterVals.Name = "lbFilterVals";
            this.lbFilterVals.Size = new Size(150, 403);
            this.lbFilterVals.TabIndex = 2;
            this.lbFilterVals.SelectedIndexChanged += new EventHandler(this.lbFilterVals_SelectedIndexChanged);
            // 
            // ucViewDatabase
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dgvMain);
            this.Controls.Add(this.lbFilterVals);
            this.Controls.Add(this.ssDatagrid);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ucViewDatabase";
            this.Size = new Size(700, 450);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ssDatagrid.ResumeLayout(false);
            this.ssDatagrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private delegate bool isItemsCallBack();
        private delegate void setItemOrderCallBack(piDataBubble db);
        private delegate void addDBCallBack(piDataBubble db);
        private delegate void addDBsCallBack(List<piDataBubble> dbs, string table);
        private delegate void updateStatusCallBack();
        private delegate void resetGridCallBack();
        private delegate void refreshGridCallBack();
        private delegate void initCallBack();
    }
}
