using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;

namespace bralaVo
{
    /// <summary>
    /// A data line from a device ("id|values|table"), and the Database screen's rows of data bubbles.
    /// </summary>
    public class piData
    {
        public const string TABLE_LOCAL_DIARY = "LocalDiary";
        public const string TABLE_LOCAL_OVERHEAD = "LocalOverhead";

        public string id;
        public string values;
        public DateTime time = DateTime.Now;
        public Color deviceColor;

        #region DataSet
        // gives the bubble's row in the current table its order (DB_Index)
        public static void setItemOrder(ref DataSet ds, piDataBubble db)
        {
            if (ds == null || !ds.Tables.Contains(database.CurrentTable))
                return;

            foreach (DataRow dr in ds.Tables[database.CurrentTable].Select("DB_AssetID = '" + ("" + db.AssetID).Replace("'", "''") + "'"))
                dr["DB_Index"] = db.index;
        }

        // adds the bubble as a row of the current table, taking the table's columns from the local database when the set lacks it
        public static void addDB(ref DataSet ds, ref piDataBubble db)
        {
            if (ds == null || !ds.Tables.Contains(database.CurrentTable))
                ds = bralaVo.getDataSetLocal(database.CurrentTable, "1=0");
            if (ds == null)
                return;

            ds.Tables[database.CurrentTable].Rows.Add(db.index, db.AssetID, db.WONumber, db.WOActionCode, db.WOActionDescription, db.WOActionR1, db.WOActionR2, db.WOStatus, db.User, db.Location, db.Device, db.Mode, db.TimeStart, db.TimeEnd, db.TimeTotal.ToString(), db.Sync, db.index, db.OO.WOStatus, db.OO.User, db.OO.Location, db.OO.Mode, "", "");
        }
        #endregion
    }

    public static class piDataFactory
    {
        public static piData getData(string id, string values)
        {
            piData data = new piData();
            data.id = id;
            data.values = values;
            return data;
        }
    }

    /// <summary>
    /// The local database the Database screen shows (PIDB_CONNECTION_STRING): its current table and counts.
    /// </summary>
    public static class database
    {
        public static string PrimaryDiaryTable = ucViewDatabase.TABLE_WIP;
        public static string CurrentTable = PrimaryDiaryTable;

        public static Database GetDatabase()
        {
            return new Database(ucViewDatabase.PIDB_CONNECTION_STRING);
        }

        public static int GetCount(string table)
        {
            try
            {
                using (SQLiteConnection conn = GetDatabase().open())
                    return Convert.ToInt32(new SQLiteCommand("SELECT COUNT(*) FROM " + table, conn).ExecuteScalar());
            }
            catch (Exception e)
            {
                Gateway.debugError("database.GetCount " + table + ": " + e.Message);
                return 0;
            }
        }

        // writes the set's added and deleted rows back to the table of the local database
        public static bool Update(DataSet ds, string table)
        {
            try
            {
                using (SQLiteConnection conn = GetDatabase().open())
                {
                    SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT * FROM " + table, conn);
                    da.InsertCommand = new SQLiteCommandBuilder(da).GetInsertCommand();
                    // the tables have no key: a deleted row goes by its DB_AssetID
                    da.DeleteCommand = new SQLiteCommand("DELETE FROM " + table + " WHERE DB_AssetID = @id", conn);
                    da.DeleteCommand.Parameters.Add("@id", DbType.String, 0, "DB_AssetID");
                    da.Update(ds.Tables[0]);
                }
                return true;
            }
            catch (Exception e)
            {
                Gateway.debugError("database.Update " + table + ": " + e.Message);
                return false;
            }
        }
    }

    public class Database
    {
        public string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public SQLiteConnection open()
        {
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();
            return conn;
        }
    }

    /// <summary>
    /// The state of the device link.
    /// </summary>
    public static class cpHub
    {
        public static bool isConnected()
        {
            return bralaVo.dbConnectionState() == ConnectionS3000.STATUS_ONLINE;
        }

        public static bool isOperational()
        {
            lock (piDevice.lockDevices)
                return piDevice.devices.Exists(d => d.connected && d.enabled);
        }
    }
}
