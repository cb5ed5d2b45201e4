using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// Screens and jobs that the main window can be asked for.
    /// </summary>
    public enum OP
    {
        SCREEN_RUN,
        SCREEN_SETUP,
        SCREEN_DATABASE,
        SCREEN_REMOTE_FILES,
        SCREEN_PROPERTIES,
        LOAD_REMOTE_BROWSE,
        LOAD_DEVICE_ADD
    }

    /// <summary>
    /// States that dbConnectionState reports for the device link.
    /// </summary>
    public static class ConnectionS3000
    {
        public const int STATUS_OFFLINE = 0;
        public const int STATUS_ONLINE = 1;
    }

    /// <summary>
    /// The application: the gateway object, the main window's shared parts and the data folders.
    /// </summary>
    public class bralaVo
    {
        public static bool DEBUG_GUI = false;
        public const int DEFAULT_SCREEN_WIDTH = 240;
        public const int DEFAULT_SCREEN_HEIGHT = 400;

        public static Gateway pGateway = new Gateway();
        public static piLibrary piLibrary = new piLibrary();
        public static frmMain mainForm;
        public static ToolStripStatusLabel tsslFile = new ToolStripStatusLabel();

        public static string OUTPUT_DIR = piFiles.PATH_DATA + "Output";
        public static string INPUT_DIR = piFiles.PATH_DATA + "Input";
        public static string ARCHIVE_DIR = piFiles.PATH_DATA + "Archive";
        public static string SEND_DIR = piFiles.PATH_DATA + "Send";

        /// <summary>
        /// Creates the four data folders when missing, with piFiles' files, cache and descriptor folders.
        /// </summary>
        public static void createDataFolders()
        {
            foreach (string dir in new string[] { OUTPUT_DIR, INPUT_DIR, ARCHIVE_DIR, SEND_DIR,
                piFiles.PATH_FILES, piFiles.PATH_FILES + @"../fonts", piFiles.PATH_CACHE, piFiles.PATH_DESCRIPTOR })
            {
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
        }

        #region Screens
        public static void sendToScreen(OP op)
        {
            if (mainForm != null)
                mainForm.sendToScreen(op);
        }

        public static void showProperties()
        {
            sendToScreen(OP.SCREEN_PROPERTIES);
        }

        /// <summary>
        /// Reloads the Setup > Device views: showing ucSetupDevice again runs its load.
        /// </summary>
        public static void updateViewFolders()
        {
            if (mainForm == null)
                return;

            foreach (Control c in mainForm.Controls.Find("ucSetupDevice1", true))
            {
                if (c.Visible)
                {
                    c.Hide();
                    c.Show();
                }
            }
        }

        /// <summary>
        /// Remote View: shows the device's folder in the status strip, nothing for "".
        /// </summary>
        public static void loadViewDevice(string device)
        {
            if (device == "")
                tsslFile.Text = "";
            else
                tsslFile.Text = piFiles.pathDevice(device);
        }
        #endregion

        /// <summary>
        /// STATUS_ONLINE while any device link is up.
        /// </summary>
        public static int dbConnectionState()
        {
            foreach (piDevice device in piDevice.devices.ToArray())
            {
                if (device.connected)
                    return ConnectionS3000.STATUS_ONLINE;
            }

            return ConnectionS3000.STATUS_OFFLINE;
        }

        /// <summary>
        /// The Run grid's table for a record: a row for each field of the general line, then of each
        /// instrument line, split at ucRun's delimiter ('|' when a line holds one, else ',').
        /// </summary>
        public static DataTable getTable(string general, List<string> instrument)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Title", typeof(string));
            dt.Columns.Add("Data", typeof(string));
            dt.Columns.Add("Direction", typeof(string));

            List<string> lines = new List<string>();
            lines.Add(general);
            lines.AddRange(instrument);
            char delim = lines.Exists(l => l.Contains("|")) ? '|' : ',';

            for (int n = 0; n < lines.Count; n++)
            {
                string[] fields = lines[n].Split(delim);
                for (int i = 0; i < fields.Length; i++)
                {
                    string title = (n == 0 ? "General " : "Instrument " + n + ".") + (i + 1);
                    dt.Rows.Add(title, fields[i], "toSend");
                }
            }
            return dt;
        }

        /// <summary>
        /// The rows of a table of the local database (ucViewDatabase.PIDB_CONNECTION_STRING) that match
        /// filter (a WHERE clause, "" for all), in a DataSet table of that name; null when it can't be read.
        /// </summary>
        public static DataSet getDataSetLocal(string table, string filter)
        {
            try
            {
                DataSet ds = new DataSet();
                using (System.Data.SQLite.SQLiteConnection conn = database.GetDatabase().open())
                    new System.Data.SQLite.SQLiteDataAdapter("SELECT * FROM " + table + (filter == "" ? "" : " WHERE " + filter), conn).Fill(ds, table);
                return ds;
            }
            catch (Exception e)
            {
                Gateway.debugError("getDataSetLocal " + table + ": " + e.Message);
                return null;
            }
        }

        public static void Debug(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
        }

        public static void _debug(string text)
        {
            if (DEBUG_GUI)
                Debug(text);
        }
    }
}
