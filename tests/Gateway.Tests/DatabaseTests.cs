/*
 * Exercises the Database screen against a SQLite database created in a fresh temporary folder. The
 * constructor points the static connection string and current table at that folder and screen,
 * hosts the control on a shown form and calls init. Dispose stops the control's reload thread
 * through reflection and puts both static values back, because every test class shares them. Tests
 * reach private controls of the screen by field name, fill tables through replaceRecords and
 * addDBs, and read rows straight from the local database to compare with what the grid and paging
 * show.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using bralaVo;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// The Database screen (ucViewDatabase) on a local database of its own.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Ends in a slash because the connection string below is built by plain concatenation,
        /// giving a path of the form &lt;temp&gt;/db-&lt;guid&gt;/pidb.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "db-" + Guid.NewGuid()) + "/";
        private readonly string connectionString = ucViewDatabase.PIDB_CONNECTION_STRING;
        private readonly Form form = new Form();
        private readonly ucViewDatabase uc = new ucViewDatabase();

        public DatabaseTests()
        {
            Directory.CreateDirectory(dir);
            // Swaps whatever stands between an equals sign and "pidb" for the temporary folder, so
            // a value such as "Data Source=somewhere/pidb.sdf" becomes "Data
            // Source=<dir>pidb.sdf"; the first test checks that the file appears there.
            ucViewDatabase.PIDB_CONNECTION_STRING = Regex.Replace(connectionString, "=[^;]*pidb", "=" + dir + "pidb");
            database.CurrentTable = database.PrimaryDiaryTable;
            form.Controls.Add(uc);
            form.Show();
            // Runs only after the connection string is redirected and the control sits on a shown
            // form; the first test expects init to have created the database file and bound the
            // grid to WIP.
            uc.init();
        }

        /// <summary>
        /// Aborts the reload thread, taken from its private field by name, before the form is
        /// closed and the folder holding the database is removed.
        /// </summary>
        public void Dispose()
        {
            ((Thread)member("reloadThread")).Abort();
            form.Close();
            ucViewDatabase.PIDB_CONNECTION_STRING = connectionString;
            database.CurrentTable = database.PrimaryDiaryTable;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Reads a private instance field of the screen by name; a wrong name makes GetField return
        /// null, and the call then throws.
        /// </summary>
        private object member(string name)
        {
            return typeof(ucViewDatabase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(uc);
        }

        private DataGridView grid { get { return (DataGridView)member("dgvMain"); } }

        /// <summary>
        /// Builds one record whose work order number is derived from the asset, so asset A3 gives
        /// WO-A3, with a five-minute total.
        /// </summary>
        private static piDataBubble bubble(string asset, string status)
        {
            return new piDataBubble { AssetID = asset, WONumber = "WO-" + asset, WOStatus = status, TimeStart = DateTime.Now, TimeEnd = DateTime.Now, TimeTotal = TimeSpan.FromMinutes(5) };
        }

        /// <summary>
        /// Gives assets A0 to A(count-1), all with status OK, in that order.
        /// </summary>
        private static List<piDataBubble> bubbles(int count)
        {
            List<piDataBubble> dbs = new List<piDataBubble>();
            for (int n = 0; n < count; n++)
                dbs.Add(bubble("A" + n, "OK"));
            return dbs;
        }

        /// <summary>
        /// Rows come back sorted by DB_AssetID, so tests can compare by position whatever the
        /// insert order was.
        /// </summary>
        private DataRow[] rows(string table)
        {
            return bralaVo.bralaVo.getDataSetLocal(table, "").Tables[0].Select("", "DB_AssetID");
        }

        [Fact]
        public void ScreenShowsTheLocalTablesRecordsAndChosenTable()
        {
            // A new database is expected to hold exactly the History and WIP tables, listed by
            // name from sqlite_master.
            using (SQLiteConnection conn = database.GetDatabase().open())
            {
                SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", conn);
                List<string> tables = new List<string>();
                using (SQLiteDataReader r = cmd.ExecuteReader())
                    while (r.Read()) tables.Add(r.GetString(0));
                Assert.Equal(new[] { "History", "WIP" }, tables);
            }
            Assert.True(File.Exists(dir + "pidb.sdf"));
            Assert.Equal("WIP", grid.DataMember);
            Assert.True(grid.Columns.Contains("DB_AssetID"));

            // Page 0 with three records fills WIP with A0, A1 and A2; resetGrid must run before
            // the grid shows them.
            uc.replaceRecords(bubbles(3), ucViewDatabase.TABLE_WIP, 0, 3);
            uc.resetGrid();
            Assert.Equal(3, grid.Rows.Count);
            Assert.Equal("A0", grid.Rows[0].Cells["DB_AssetID"].Value);

            // addDBs appends rather than replaces, so after refreshGrid the grid holds 3 + 2 = 5
            // rows.
            uc.addDBs(new List<piDataBubble> { bubble("B1", "OK"), bubble("B2", "OK") }, ucViewDatabase.TABLE_WIP);
            uc.refreshGrid();
            Assert.Equal(5, grid.Rows.Count);

            // Goes through the gateway's own data path into History; the stored DB_O_Values must
            // equal the value passed in.
            new bralaVo.Gateway().addData(piDataFactory.getData("D1", "7.5"), ucViewDatabase.TABLE_HISTORY);
            Assert.Equal("7.5", rows(ucViewDatabase.TABLE_HISTORY)[0]["DB_O_Values"]);

            ToolStripComboBox chooser = (ToolStripComboBox)member("tscbTable");
            // Index 2 of the table chooser selects the local overhead table, and index 0 goes back
            // to WIP and rebinds the grid.
            chooser.SelectedIndex = 2;
            Assert.Equal(piData.TABLE_LOCAL_OVERHEAD, database.CurrentTable);
            chooser.SelectedIndex = 0;
            Assert.Equal(ucViewDatabase.TABLE_WIP, database.CurrentTable);
            Assert.Equal("WIP", grid.DataMember);
        }

        [Fact]
        public void ReplaceReplacesExistingRecordsAndPageZeroReplacesTheTable()
        {
            uc.replaceRecords(bubbles(3), ucViewDatabase.TABLE_WIP, 0, 3);

            // Page 1 replaces rows whose asset is already present and adds new ones: A1 is
            // overwritten with DONE, A7 is added, and A0 and A2 stay, which gives four rows.
            uc.replaceRecords(new List<piDataBubble> { bubble("A1", "DONE"), bubble("A7", "OK") }, ucViewDatabase.TABLE_WIP, 1, 4);
            DataRow[] wip = rows(ucViewDatabase.TABLE_WIP);
            Assert.Equal(new object[] { "A0", "A1", "A2", "A7" }, Array.ConvertAll(wip, r => r["DB_AssetID"]));
            Assert.Equal("DONE", wip[1]["DB_WOStatus"]);
            Assert.Equal(4, database.GetCount(ucViewDatabase.TABLE_WIP));

            // Page 0 clears the table first, so only C1 remains; neither call touches History.
            uc.replaceRecords(new List<piDataBubble> { bubble("C1", "OK") }, ucViewDatabase.TABLE_WIP, 0, 1);
            Assert.Equal(new object[] { "C1" }, Array.ConvertAll(rows(ucViewDatabase.TABLE_WIP), r => r["DB_AssetID"]));
            Assert.Equal(0, database.GetCount(ucViewDatabase.TABLE_HISTORY));
        }

        [Fact]
        public void PagingFollowsTheRecordCount()
        {
            // Sixty records are loaded; the empty addDBs call and updateStatus both run before
            // recordCount is read.
            uc.replaceRecords(bubbles(60), ucViewDatabase.TABLE_WIP, 0, 60);
            uc.addDBs(new List<piDataBubble>(), ucViewDatabase.TABLE_WIP);
            uc.updateStatus();
            Assert.Equal(60, uc.recordCount);
            ToolStripSplitButton next = (ToolStripSplitButton)member("tsbtnNextPage");
            ToolStripSplitButton last = (ToolStripSplitButton)member("tsbtnLastPage");
            ToolStripSplitButton previous = (ToolStripSplitButton)member("tsbtnPreviousPage");
            Assert.True(next.Enabled);
            Assert.False(previous.Enabled);

            // Pages hold 25 records here: page 2 shows records 26-50 of 60, and the last page, 3,
            // holds the remaining ten, 51-60, with Next disabled.
            next.PerformButtonClick();
            Assert.Equal(2, uc.cPage);
            Assert.Equal("showing 26-50 of 60", ((ToolStripStatusLabel)member("sstxtXofY")).Text);

            last.PerformButtonClick();
            Assert.Equal(3, uc.cPage);
            Assert.False(next.Enabled);
            Assert.Equal("showing 51-60 of 60", ((ToolStripStatusLabel)member("sstxtXofY")).Text);

            // Stepping back from the last page enables Next again.
            previous.PerformButtonClick();
            Assert.Equal(2, uc.cPage);
            Assert.True(next.Enabled);
        }
    }
}
