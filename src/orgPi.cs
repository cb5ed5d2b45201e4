// The org.pi.* namespaces that pidbLite's usings name, with what pidbLite takes from them.
using System;
using System.Data;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.Threading;

namespace org.pi.protocol { } namespace org.pi.protocol.io { } namespace org.pi.protocol.com { }
namespace org.pi.protocol.command { } namespace org.pi.protocol.command.query { } namespace org.pi.protocol.property { }
namespace org.pi.protocol.config.device { }
namespace org.pi.protocol.meter { } namespace org.pi.protocol.meter.ammeter { } namespace org.pi.protocol.meter.voltmeter { }
namespace org.pi.protocol.property.param { } namespace org.pi.protocol.collector { }

namespace org.pi.global
{
    /// <summary>
    /// Names of the data tables and the calling thread's id.
    /// </summary>
    public static class pisys
    {
        public const string table_current = "t_currentdata";
        public const string table_hisData = "t_hisdata";
        public const string table_alarmData = "t_alarmdata";

        public static int getThreadID()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }
    }

    /// <summary>
    /// Writes errors to the gateway's debug output.
    /// </summary>
    public class logger
    {
        public void error(string text)
        {
            bralaVo.Gateway.debugError(text);
        }
    }
}

namespace org.pi.protocol.config.database
{
    /// <summary>
    /// Runs commands on a database connection.
    /// </summary>
    public class dbCmd
    {
        SQLiteConnection conn;

        public dbCmd(SQLiteConnection conn)
        {
            this.conn = conn;
        }

        /// <summary>
        /// Runs a query whose "column=?" placeholders take that column's value from the row.
        /// Gives null when the query cannot run.
        /// </summary>
        public DataTable docmd2db(string sql, ref DataRow row)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql, conn);

                foreach (Match m in Regex.Matches(sql, @"(\w+)\s*=\s*\?"))
                    cmd.Parameters.Add(new SQLiteParameter { Value = row[m.Groups[1].Value] });

                DataTable dt = new DataTable();
                new SQLiteDataAdapter(cmd).Fill(dt);

                return dt;
            }
            catch (Exception err)
            {
                new org.pi.global.logger().error("docmd2db: " + err.Message + " sql: " + sql);

                return null;
            }
        }
    }
}
