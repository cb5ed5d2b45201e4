/*
 * Keeps gateway data in a SQLite file. Device bubbles are appended as (devID, data, datetime) rows
 * to named tables that are registered in t_querylist, and the in-memory current-data table can be
 * rebuilt as a SQLite table. All work goes through one shared connection, mConn, which open()
 * creates lazily; addDBs and removeTable close it again when they finish. addDBs calls genHeader,
 * which creates the table and its registry row and returns the insert head, then calls genValue
 * once per bubble to append each value group. updateDataTable loads dt_currentData if needed,
 * calls addJoinToSQL for area, line and dev, then recreates the table and inserts each row with
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

using org.pi.protocol;
using org.pi.protocol.io;
using org.pi.protocol.com;
using org.pi.protocol.command;
using org.pi.protocol.command.query;
using org.pi.protocol.property;
using org.pi.protocol.config.database;
using org.pi.protocol.config.device;
using org.pi.global;
using org.pi.protocol.meter;
using org.pi.protocol.meter.ammeter;
using org.pi.protocol.meter.voltmeter;
using org.pi.protocol.property.param;
using System.IO;
using bralaVo.Properties;
using org.pi.protocol.collector;

namespace bralaVo
{
    /// <summary>
    /// Overrides the pidbBase hooks (open, close, create, query, execute, tableExists, removeTable,
    /// addDBs, updateDataTable) with SQLite versions bound to the file named by filename.
    /// </summary>
    public class pidbLite : pidbBase
    {
        /// <summary>
        /// Only updateDataTable takes this lock; every other method uses mConn without it.
        /// </summary>
        private object lockDB = new object();

        #region shared state
        /// <summary>
        /// Created once by open() and reused afterwards; close() only closes it, so a later open()
        /// reopens the same object.
        /// </summary>
        SQLiteConnection mConn;

        dbCmd mDB
        {
            // Each read builds a new dbCmd around the current mConn, so it sees whatever state the
            // connection has at that moment.
            get { return new dbCmd(mConn); }
        }

        /// <summary>
        /// Static, so every pidbLite instance writes through the same logger.
        /// </summary>
        static logger mLogger = new logger();

        logger logger()
        {
            return mLogger;
        }

        /// <summary>
        /// In-memory copies of the current and history tables, read by readDataTables().
        /// </summary>
        public DataTable dt_currentData;
        public DataTable dt_hisData;

        /// <summary>
        /// Tables that genHeader has set up; their names are also in t_querylist.
        /// </summary>
        public List<string> tableList = new List<string>();

        string _sqlHeader;

        public pidbLite(piDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Reads both tables from the file; a missing table yields an empty DataTable rather than
        /// an error.
        /// </summary>
        public void readDataTables()
        {
            dt_currentData = readTable(pisys.table_current);
            dt_hisData = readTable(pisys.table_hisData);
        }

        /// <summary>
        /// The table's rows, or an empty table when it is not in the file.
        /// </summary>
        DataTable readTable(string table)
        {
            DataTable dt = new DataTable(table);

            try
            {
                // Fill opens a closed connection itself and restores its prior state afterwards,
                // so this also works while mConn is closed.
                new SQLiteDataAdapter("select * from " + table, mConn).Fill(dt);
            }
            catch (SQLiteException)
            {
            }

            return dt;
        }
        #endregion

        public string filename
        {
            // A relative path, so the file lands in the process's current working directory.
            get { return "gateway.pidb"; }
        }

        public string connectString
        {
            get { return "uri=file:" + filename; }
        }

        #region 基本操作函数
        public override bool open()
        {
            // The first call builds the connection from connectString; later calls only reopen it
            // when it is not already open. The result is true only if the connection ends up open.
            if (mConn == null)
            {
                mConn = new SQLiteConnection(this.connectString);

                mConn.Open();
            }
            else if (mConn.State != ConnectionState.Open)
            {
                mConn.Open();
            }

            return (mConn.State == ConnectionState.Open);
        }

        public override bool close()
        {
            // Closing is skipped when the connection is already not open; the result is true
            // either way.
            if (mConn.State == ConnectionState.Open)
            {
                mConn.Close();
            }

            return true;
        }

        /// <summary>create sqlite db
        /// </summary>
        public override bool create()
        {
            SQLiteConnection conn;

            // Any existing file is deleted first, so all tables and t_querylist entries are lost.
            // Opening a new connection then makes SQLite create an empty file. mConn is not
            // touched.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            conn = new SQLiteConnection(this.connectString);
            conn.Open();

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

            return true;
        }

        public override int query(string sql)
        {
            SQLiteCommand cmd;

            // Only the Closed state is refused here, and -1000 marks that case apart from the row
            // counts ExecuteNonQuery returns.
            if (mConn.State == ConnectionState.Closed)
            {
                logger().error("sqlite不合法的操作：打开后才能查询。sql：" + sql);

                return -1000;
            }

            cmd = new SQLiteCommand(sql, mConn);

            return cmd.ExecuteNonQuery();
        }

        public override object execute(string sql)
        {
            SQLiteCommand cmd;

            // Null here is also what ExecuteScalar gives when a query yields no rows, so a caller
            // cannot tell the two cases apart.
            if (mConn.State == ConnectionState.Closed)
            {
                logger().error("sqlite不合法的操作：打开后才能执行。sql：" + sql);

                return null;
            }

            cmd = new SQLiteCommand(sql, mConn);

            return cmd.ExecuteScalar();
        }

        /// <summary>try read table info at querylist
        /// </summary>
        public override bool tableExists(string table)
        {
            string sql;

            // t_querylist rows are written by genHeader, which always stores is_used as 1.
            sql = "select is_used from t_querylist where table_name = @table";

            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql, mConn);
                cmd.Parameters.AddWithValue("@table", table);

                object ret = cmd.ExecuteScalar();

                // No matching row gives null, so a table that was never registered reports false.
                if (ret == null)
                {
                    return false;
                }
                else
                {
                    // SQLite integers come back as long. Any other stored type makes this cast
                    // throw, and the catch turns that into false, just as it does when t_querylist
                    // itself is missing.
                    if ((long)ret == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region t_currentdata CRUDS

        /// <summary>update DataTable the same as pidb
        /// </summary>
        public override void updateDataTable(string table)
        {
            // Serializes rebuilds, so two threads calling this cannot interleave the drop, create
            // and inserts.
            lock (lockDB)
            {
                // A missing file is first created empty, so the open() below has something to
                // connect to.
                if (!File.Exists(filename))
                {
                    create();
                }

                try
                {
                    // Everything runs through the shared mConn, opened here as addDBs and
                    // removeTable leave it closed. The table is dropped, as it is created again
                    // below.
                    open();

                    query("drop table if exists " + table);

                    // The in-memory copy is loaded only while it is null; later calls reuse it as
                    // it stands.
                    if (dt_currentData == null)
                    {
                        readDataTables();
                    }

                    // An empty copy leaves the table dropped and not recreated.
                    if (dt_currentData.Rows.Count == 0)
                    {
                        return;
                    }

                    var cols = new List<string>();
                    var val = new List<object>();

                    // 第一行列定义 create 
                    foreach (System.Data.DataColumn c in dt_currentData.Columns)
                    {
                        cols.Add(c.ColumnName);
                    }

                    // Columns are listed without types, which SQLite accepts; the insert below
                    // relies on this same column order.
                    string colList = string.Join(",", cols.ToArray());
                    string joins = "";

                    // The joins add no columns: their key columns are in colList already, and
                    // the rows bring values for those alone.
                    addJoinToSQL(table, "area", ref colList, ref joins);
                    addJoinToSQL(table, "line", ref colList, ref joins);
                    addJoinToSQL(table, "dev", ref colList, ref joins);

                    string sql;

                    // dateTime float -> datetime
                    sql = "create table " + table + "(" + colList + ")";

                    // A thrown SQLiteException skips to the catch instead, which logs it and
                    // leaves the table dropped.
                    int ret = query(sql);

                    if (ret == -1)
                    {
                        logger().error(table + "建立表时命令错误。sql:" + sql);

                        return;
                    }

                    /* insert data to the table
                     * 
                     * stan: double 55.23
                     * status: boolean false/true
                     * datetime: double 42235.3635534
                     */
                    int cnt = 0;

                    foreach (DataRow dr in dt_currentData.Rows)
                    {
                        val.Clear();
                        // cnt is the 1-based row number quoted in the failure log.
                        cnt++;

                        foreach (var vv in dr.ItemArray)
                        {
                            // Each value is mapped to a form SQLite stores directly. A DateTime
                            // becomes its OLE number, e.g. noon on the day after the OLE base
                            // gives 1.5, and a bool becomes 0 or 1.
                            if (vv is DateTime)
                            {
                                // stan data use number format
                                val.Add(((DateTime)vv).ToOADate());
                            }
                            else if (vv is double)
                            {
                                val.Add(vv);
                            }
                            else if (vv is bool)
                            {
                                val.Add((bool)vv == false ? 0 : 1);
                            }
                            else if (vv is string)
                            {
                                // Only the exact texts False and True become 0 and 1; other
                                // casings pass through unchanged.
                                string vs = (string)vv;

                                if (vs == "False")
                                {
                                    vs = "0";
                                }
                                else if (vs == "True")
                                {
                                    vs = "1";
                                }

                                val.Add(vs);
                            }
                            else
                            {
                                // Anything else, such as an int or DBNull, is stored as its string
                                // form; DBNull gives an empty string.
                                val.Add("" + vv);
                            }
                        }

                        var names = new List<string>();

                        for (int i = 0; i < val.Count; i++)
                        {
                            // One name per value, so a row of 3 values becomes values
                            // (@p0,@p1,@p2).
                            names.Add("@p" + i);
                        }

                        // No column list is given, so the values must match the created columns by
                        // position; both come from the same DataTable.
                        sql = "insert into " + table + " values (" + string.Join(",", names.ToArray()) + ")";

                        SQLiteCommand cmd = new SQLiteCommand(sql, mConn);

                        for (int i = 0; i < val.Count; i++)
                        {
                            cmd.Parameters.AddWithValue(names[i], val[i]);
                        }

                        ret = cmd.ExecuteNonQuery();

                        // A failed row is logged and the loop goes on with the next one.
                        if (ret != 1)
                        {
                            logger().error(table + "插入失败。表中第" + cnt + "行， sql：" + sql);
                        }
                    }

                }
                catch (Exception err)
                {
                    // Errors are logged and swallowed, so the caller gets no signal of failure.
                    logger().error(err.ToString());
                }
            }
        }

        /// <summary>dataTable
        ///  need add line and area data for mysql
        /// </summary>
        public void addJoinToSQL(string table, string itemName,
            ref string cols, ref string joins)
        {
            // An unknown item name leaves pickList empty.
            var pickList = new List<string>();

            switch (itemName)
            {
                case "area":
                    pickList.Add("areaID");
                    pickList.Add("areaName");
                    pickList.Add("areaIndex");

                    break;
                case "line":
                    pickList.Add("lineID");
                    pickList.Add("lineName");
                    pickList.Add("lineIndex");

                    pickList.Add("protocol");
                    pickList.Add("portIndex");
                    pickList.Add("baud");
                    pickList.Add("isEnabled");
                    pickList.Add("templeteFile");
                    pickList.Add("description");

                    break;
                case "dev":
                    pickList.Add("remark");
                    pickList.Add("dtuPhone");
                    pickList.Add("devID");
                    pickList.Add("devName");
                    pickList.Add("aliasID");

                    pickList.Add("addr");
                    pickList.Add("slave");
                    pickList.Add("type");
                    pickList.Add("isOff");
                    pickList.Add("category");
                    pickList.Add("meterCounter");
                    pickList.Add("versionID");
                    pickList.Add("modelID");
                    pickList.Add("demandPeriod");
                    pickList.Add("isCollector");
                    pickList.Add("collectChildType");
                    pickList.Add("collectChildModelID");
                    pickList.Add("isAutoSample");
                    pickList.Add("description");

                    break;
                default:
                    break;
            }

            string sql = "select " + string.Join(",", pickList.ToArray()) +
                " from t_" + itemName + " where ";

            // Matching is a case-sensitive substring test. For dev, if dt_currentData has devID
            // and devName, the select gets where devID=? and devName=?.
            foreach (DataColumn c in dt_currentData.Columns)
            {
                if (c.ColumnName.Contains(itemName) == false)
                {
                    continue;
                }

                sql += c.ColumnName + "=? and ";
            }

            // Drops the trailing " and ". If no column matched, it drops the final space of
            // " where " instead.
            sql = sql.Substring(0, sql.Length - (sql.EndsWith(" and ") ? 5 : 1));

            // Only rows with devID above zero are passed on; Select evaluates the filter as a
            // DataTable expression.
            var rows = dt_currentData.Select("devID>0");

            foreach (DataRow dr in rows)
            {
                DataRow row = dr;

                // Each row goes through a fresh dbCmd from mDB, together with the positional
                // query.
                mDB.docmd2db(sql, ref row);
            }

            // The where 1=0 form is chosen when the built select text contains not anywhere, names
            // included.
            if (sql.Contains("not"))
            {
                joins += " inner join t_" + itemName + " on 1=1 where 1=0 ";
            }
            else
            {
                joins += " inner join t_" + itemName + " on 1=1 ";
            }
        }
        #endregion

        public override bool removeTable(string table)
        {
            try
            {
                // Only the current, history and alarm tables can be removed. Any other name
                // returns false without touching the file, though close() in finally still runs.
                if (table == pisys.table_current)
                {
                    // In-memory rows are cleared before the file changes, so they stay cleared
                    // even if a later step throws.
                    dt_currentData.Rows.Clear();
                }
                else if (table == pisys.table_hisData)
                {
                    dt_hisData.Rows.Clear();
                }
                else if (table == pisys.table_alarmData)
                {
                }
                else
                {
                    return false;
                }

                // This runs before open(); if mConn is closed, execute only logs and returns null,
                // and the drop below still removes the rows.
                this.execute("delete from " + table + " where 1=1");

                open();

                tableList.Remove(table);

                // A plain drop throws when the table is absent. The catch logs it and the method
                // returns false, with tableList already updated and t_querylist unchanged.
                var sql = "drop table " + table;

                query(sql);

                SQLiteCommand cmd = new SQLiteCommand("delete from t_querylist where table_name=@table", mConn);
                cmd.Parameters.AddWithValue("@table", table);
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception err)
            {
                logger().error(table + " removeTable: " + err.Message);
            }
            finally
            {
                // Runs on every path, so mConn is always left closed after this call.
                close();
            }

            return false;
        }

        #region t_devdata CRUD
        /// <summary>
        /// Makes the table (and its t_querylist entry) when missing, and gives the head of the
        /// multi-row insert into it.
        /// </summary>
        public bool genHeader(ref string header, string table)
        {
            try
            {
                // On success the connection is left open; addDBs closes it after its insert.
                open();

                // Every bubble table has the same three columns that genValue fills.
                query("create table if not exists " + table + " (devID integer, data text, datetime real)");
                query("create table if not exists t_querylist (table_name text primary key, is_used integer)");

                // insert or replace keeps one row per table name and sets is_used back to 1.
                SQLiteCommand cmd = new SQLiteCommand("insert or replace into t_querylist (table_name, is_used) values (@table, 1)", mConn);
                cmd.Parameters.AddWithValue("@table", table);
                cmd.ExecuteNonQuery();

                if (!tableList.Contains(table))
                {
                    tableList.Add(table);
                }

                // Ends in a space so the value groups follow the header directly.
                header = "insert into " + table + " (devID, data, datetime) values ";

                return true;
            }
            catch (Exception err)
            {
                logger().error(table + " genHeader: " + err.Message);

                return false;
            }
        }

        /// <summary>
        /// Appends the bubble's value group, ending in a comma: the device's number in the device
        /// list (0 for none), its items as "id=value;..." and the batch's time as an OLE date.
        /// </summary>
        public void genValue(ref string sql, ref piDataBubble db, ref DateTime dt)
        {
            var items = new List<string>();

            foreach (piDataBubbleItem item in db.items)
            {
                items.Add(item.id + "=" + item.value);
            }

            // IndexOf gives -1 for a device not in the list, hence 0. Quotes are doubled for the
            // SQL literal, so items a=1 and b=x'y give 'a=1;b=x''y'. The invariant culture keeps
            // the time's decimal separator a dot.
            sql += "(" + (piDevice.devices.IndexOf(device) + 1) + ",'" + string.Join(";", items.ToArray()).Replace("'", "''") + "'," +
                dt.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture) + "),";
        }

        public override void addDBs(List<piDataBubble> dbs, string table)
        {
            // One timestamp serves the whole batch, so every row gets the same datetime.
            DateTime dt = DateTime.Now;
            string sql;
            int ret;

            // On failure nothing is written; genHeader has already logged the error.
            if (genHeader(ref _sqlHeader, table) == false)
            {
                return;
            }

            sql = _sqlHeader;

            foreach (piDataBubble db in dbs)
            {
                piDataBubble bubble = db;

                genValue(ref sql, ref bubble, ref dt);
            }

            // Cuts the last group's trailing comma. With an empty list no group follows the
            // header, and the header's trailing space is cut instead.
            sql = sql.Substring(0, sql.Length - 1);

            // genHeader left the connection open, so open() changes nothing here; close() then
            // shuts it after the insert.
            open();
            ret = query(sql);
            close();

            // A multi-row insert affects one row per bubble.
            if (ret != dbs.Count)
            {
                // A mismatch is only written to the console, with the thread id and the full
                // statement.
                Console.WriteLine("disk full！" + pisys.getThreadID() + "," + sql);
            }
        }
        #endregion
    }
}
