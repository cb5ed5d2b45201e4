/*
 * Tests the gateway's environment settings, which are loaded from config.xml and kept in SQLite,
 * and its SQLite store pidbLite, each test working in a fresh temporary folder. The constructor
 * saves the static paths, process name, database path and working directory, points the paths at
 * the folder and installs a new piEnvironment. Dispose puts all of these back and deletes the
 * folder. Config tests write config.xml and call piFiles.init, which sets the process name and
 * database path. Store tests switch the working directory so that pidbLite makes its file there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using bralaVo;
using org.pi.global;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// The environment and config.xml (piFiles.init, piEnvironment through localSQLite) and the
    /// gateway's SQLite store pidbLite, each in a folder of its own.
    /// </summary>
    public class StoreTests : IDisposable
    {
        private readonly string dir;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the static values as
        /// they were before this test changed them.
        /// </summary>
        private readonly string oldData = piFiles.PATH_DATA, oldConfig = piFiles.PATH_CONFIG;
        private readonly string oldDbPath = piProcess.dbPath, oldName = piProcess.baseProcessName;
        private readonly string oldCwd = Directory.GetCurrentDirectory();

        public StoreTests()
        {
            // The trailing slash matters because the config path and the database folder are built
            // by plain string concatenation onto dir.
            dir = Path.Combine(Path.GetTempPath(), "env-tests-" + Guid.NewGuid().ToString("N")) + "/";
            piFiles.PATH_DATA = dir;
            piFiles.PATH_CONFIG = dir + piFiles.DIR_CONFIG;
            Directory.CreateDirectory(piFiles.PATH_CONFIG);
            // A new instance, so settings left by an earlier test cannot leak in; Dispose sets it
            // back to null.
            piEnvironment.environment = new piEnvironment();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldCwd);
            piFiles.PATH_DATA = oldData;
            piFiles.PATH_CONFIG = oldConfig;
            piProcess.dbPath = oldDbPath;
            piProcess.baseProcessName = oldName;
            piEnvironment.environment = null;
            // Deletion errors are swallowed so that cleanup can never fail a test.
            try { Directory.Delete(dir, true); } catch { }
        }

        private void writeConfig(string dbDirectory)
        {
            // Only name and dbDirectory are given; the first test checks that name becomes
            // piProcess.baseProcessName.
            File.WriteAllText(Path.Combine(piFiles.PATH_CONFIG, "config.xml"),
                "<config><name>StoreTest</name><dbDirectory>" + dbDirectory + "</dbDirectory></config>");
        }

        /// <summary>
        /// Returns whatever the action wrote to Console.Out; the finally restores the old writer
        /// even if the action throws.
        /// </summary>
        private static string console(Action a)
        {
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try { a(); } finally { Console.SetOut(old); }
            return sw.ToString();
        }

        [Fact]
        public void savedGatewayIdIsLoadedAtNextStart()
        {
            string dbDir = dir + "db";
            writeConfig(dbDir);
            piFiles.init();

            Assert.Equal("StoreTest", piProcess.baseProcessName);
            Assert.Equal(dbDir, piEnvironment.environment.dbDirectory);
            // The database path is the configured folder plus a fixed file name.
            Assert.Equal(Path.Combine(dbDir, "gateWEIGHERstandalone.db"), piProcess.dbPath);

            // first start: an empty database, made at the configured path
            piEnvironment env = piEnvironment.environment;
            Guid id = Guid.NewGuid();
            env.gatewayID = id;
            // On a first start Load makes the database file, and a gatewayID set beforehand
            // survives it.
            env.Load();
            Assert.True(File.Exists(piProcess.dbPath));
            Assert.Equal(id, env.gatewayID);
            env.Save();

            // next start
            piEnvironment next = new piEnvironment();
            next.Load();
            Assert.Equal(id, next.gatewayID);
            // The first Save wrote 250 into checkfrequency although env never set it.
            Assert.Equal(250, (int)next.recordset.Rows[0]["checkfrequency"]);

            // saving a loaded row updates it, with the grid's edit, rather than adding another
            next.checkFrequency = 500;
            next.Save();
            piEnvironment third = new piEnvironment();
            third.Load();
            Assert.Equal(500, third.checkFrequency);
            // Reading the table directly shows that the second Save updated the one row instead of
            // inserting a second.
            DataTable rows = bralaVo.bralaVo.piLibrary.localSQLite.getRecordSet("select * from environment");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(500, rows.Rows[0]["checkfrequency"]);
            Assert.Equal(id.ToString(), rows.Rows[0]["gatewayid"]);
        }

        [Fact]
        public void initWithoutConfigShowsItsMessageAndGoesOn()
        {
            piProcess.dbPath = "unchanged";
            string shown = null;
            // init runs on its own thread because its message box blocks until closed; this thread
            // polls for the box and closes it.
            Thread t = new Thread(() => piFiles.init());
            t.Start();

            // the message box that init shows, closed once it is read
            for (int n = 0; n < 200 && shown == null; n++)
            {
                // At most 200 polls of 50 ms each, so about 10 seconds before giving up.
                Thread.Sleep(50);
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    // The box's text is read from its private string fields by reflection and
                    // joined with spaces, so the asserts below only need substrings.
                    shown = string.Join(" ", box.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
                    // The form belongs to the init thread, so Close is marshalled to it with
                    // Invoke.
                    box.Invoke((Action)box.Close);
                }
            }

            Assert.True(t.Join(10000), "init did not go on");
            Assert.Contains(".piFiles.init() - ", shown);
            Assert.Contains("config.xml", shown);
            // Without a config file, init leaves the database path as it found it.
            Assert.Equal("unchanged", piProcess.dbPath);
        }

        private static piDataBubble bubble(params string[] values)
        {
            piDataBubble b = new piDataBubble();
            // Items are numbered from 1, which gives stored data such as "1=55.23;2=it's".
            for (int i = 0; i < values.Length; i++)
                b.items.Add(new piDataBubbleItem(i + 1, values[i]));
            return b;
        }

        private static long count(pidbLite db, string table)
        {
            // SQLite returns count(*) as a 64-bit integer, hence the cast to long.
            return (long)db.execute("select count(*) from " + table);
        }

        private pidbLite newStore()
        {
            // pidbLite(null) puts its file in the current directory, so the working directory is
            // switched to dir first; Dispose restores it.
            Directory.SetCurrentDirectory(dir);
            pidbLite db = new pidbLite(null);
            Assert.True(db.create());
            Assert.True(File.Exists(Path.Combine(dir, db.filename)));
            Assert.True(db.open());
            return db;
        }

        [Fact]
        public void storeKeepsBubblesMirrorsCurrentDataAndRemovesIt()
        {
            pidbLite db = newStore();

            // Two bubbles go into the current table; addDBs leaves the connection closed, so it is
            // reopened below.
            db.addDBs(new List<piDataBubble> { bubble("55.23", "it's"), bubble("1") }, pisys.table_current);

            db.open();
            Assert.True(db.tableExists(pisys.table_current));
            Assert.False(db.tableExists(pisys.table_hisData));
            Assert.Equal(2, count(db, pisys.table_current));
            Assert.Equal("1=55.23;2=it's", db.execute("select data from " + pisys.table_current + " where rowid = 1"));
            // Both rows of one addDBs call share a single datetime value.
            Assert.Equal(1L, db.execute("select count(distinct datetime) from " + pisys.table_current));

            // mirrored twice, first with the connection closed as addDBs leaves it: the second run rebuilds the table
            db.close();
            db.updateDataTable("t_mirror");
            db.updateDataTable("t_mirror");
            // After two runs the mirror still holds exactly the two current rows, not four.
            Assert.Equal(2, count(db, "t_mirror"));
            Assert.Equal("1=1", db.execute("select data from t_mirror where rowid = 2"));

            // Besides dropping the table, removeTable empties dt_currentData and takes the name
            // out of tableList.
            Assert.True(db.removeTable(pisys.table_current));
            Assert.Empty(db.dt_currentData.Rows);
            Assert.DoesNotContain(pisys.table_current, db.tableList);

            db.open();
            Assert.False(db.tableExists(pisys.table_current));
            Assert.Equal(0L, db.execute("select count(*) from sqlite_master where name = '" + pisys.table_current + "'"));
            db.close();
        }

        [Fact]
        public void storeRefusesWorkItCannotDo()
        {
            pidbLite db = newStore();

            // only the current, history and alarm tables can be removed
            db.addDBs(new List<piDataBubble> { bubble("x") }, "t_other");
            db.open();
            Assert.False(db.removeTable("t_other"));
            db.open();
            Assert.True(db.tableExists("t_other"));

            // a table name SQLite will not take: nothing is stored and nothing is thrown
            db.addDBs(new List<piDataBubble> { bubble("x") }, "bad name");
            db.open();
            Assert.False(db.tableExists("bad name"));

            // no current data: the mirror is not made
            db.updateDataTable("t_mirror");
            // The mirror checks dt_currentData, which removeTable emptied in the previous test's
            // way; here it was never filled.
            Assert.Equal(0L, db.execute("select count(*) from sqlite_master where name = 't_mirror'"));

            // a closed connection: the marker value, null, false, and a logged error
            db.close();
            int ret = 0;
            // query signals failure by returning -1000 and writing an ERROR line to the console
            // rather than throwing.
            string log = console(() => ret = db.query("delete from t_other"));
            Assert.Equal(-1000, ret);
            Assert.Contains("ERROR", log);
            Assert.Null(db.execute("select 1"));
            Assert.False(db.tableExists("t_other"));
        }
    }
}
