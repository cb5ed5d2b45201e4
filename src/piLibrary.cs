using System.Data;
using System.Data.SQLite;
using System.IO;

namespace bralaVo
{
    public class piLibrary
    {
        public localSQLite localSQLite = new localSQLite();
    }

    /// <summary>
    /// The gateway's own SQLite database at piProcess.dbPath (set by piFiles.init()), holding the
    /// environment table: one row of gatewayid and checkfrequency.
    /// </summary>
    public class localSQLite
    {
        public const string TABLE_ENVIRONMENT = "environment";

        #region Connection
        SQLiteConnection open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(piProcess.dbPath)));

            SQLiteConnection conn = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = piProcess.dbPath }.ToString());
            conn.Open();

            // checkfrequency is declared int so that it reads back as an Int32
            new SQLiteCommand("create table if not exists " + TABLE_ENVIRONMENT + " (gatewayid text, checkfrequency int)", conn).ExecuteNonQuery();

            return conn;
        }
        #endregion

        public DataTable getRecordSet(string sql)
        {
            DataTable dt = new DataTable(TABLE_ENVIRONMENT);

            using (SQLiteConnection conn = open())
                new SQLiteDataAdapter(sql, conn).Fill(dt);

            return dt;
        }

        public void setCheckFrequency(int checkFrequency)
        {
            setValue("checkfrequency", checkFrequency);
        }

        public void setGatewayId(string gatewayId)
        {
            setValue("gatewayid", gatewayId);
        }

        // updates the environment row, or adds it while the table is still empty
        void setValue(string column, object value)
        {
            using (SQLiteConnection conn = open())
            {
                SQLiteCommand cmd = new SQLiteCommand("update " + TABLE_ENVIRONMENT + " set " + column + " = @value", conn);
                cmd.Parameters.AddWithValue("@value", value);

                if (cmd.ExecuteNonQuery() == 0)
                {
                    cmd.CommandText = "insert into " + TABLE_ENVIRONMENT + " (" + column + ") values (@value)";
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
