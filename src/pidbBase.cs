/*
 * Base for database back ends: table-name constants plus virtual operations whose defaults do
 * nothing and report failure, for subclasses to override. It keeps the device it serves, a clearDB
 * flag and a dtWIP DataTable slot, which start as false and null.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;


namespace bralaVo
{
    public class pidbBase
    {
        /// <summary>
        /// Table names shared by back ends; piHistory and piNotes have no create method in this
        /// class.
        /// </summary>
        public const string TABLE_WIP = "piWIP";
        public const string TABLE_HISTORY = "piHistory";
        public const string TABLE_OBJECT_TYPES = "piObjectTypes";
        public const string TABLE_USERS = "piUsers";
        public const string TABLE_PROCESSES = "piProcesses";
        public const string TABLE_STATUS = "piStatus";
        public const string TABLE_ORIGIN = "piOrigin";
        public const string TABLE_TEMPLATE = "piTemplates";
        public const string TABLE_CORRECTIVE_ACTIONS = "piCorrectiveActions";
        public const string TABLE_NOTES = "piNotes";
        public const string TABLE_TRANSLATOR = "piTranslator";

        /// <summary>
        /// These two are static fields, not const, so they can be reassigned at run time.
        /// </summary>
        public static string DATETIME_TEXT = "DateTimeText";
        public static string ITEM_DATETIME = "Datetime";

        public bool clearDB = false;

        public DataTable dtWIP = null;

        public piDevice device;
        
        public pidbBase(piDevice device)
        {
            this.device = device;
        }
        /// <summary>
        /// Every bool default returns false, so a subclass that does not override one reports that
        /// step as failed.
        /// </summary>
        public virtual bool create() { return false; }
        public virtual bool open() { return false; }
        public virtual bool close() { return false; }

        #region Table checking/creation

        public virtual bool createWIPTable() { return false; }
        public virtual bool createObjectTypesTable() { return false; }
        public virtual bool createUsersTable() { return false; }
        public virtual bool createProcessesTable() { return false; }
        public virtual bool createStatusTable() { return false; }
        public virtual bool createOriginTable() { return false; }
        public virtual bool createTemplateTable() { return false; }
        public virtual bool createCorrectiveActionTable() { return false; }
        public virtual bool createTranslatorTable() { return false; }

        /// <summary>
        /// Update defaults are no-ops.
        /// </summary>
        public virtual void updateTables(string table) { }

        #endregion

        #region Housekeeping
        /// <summary>
        /// The defaults 0 for query and null for execute stand for no result.
        /// </summary>
        public virtual int query(string sql) { return 0; }
        

        public virtual object execute(string sql) { return null; }
        public virtual bool tableExists(string table) { return false; }
        public virtual bool removeTable(string table) { return false; }
        #endregion

        #region Table updates
        /// <summary>
        /// Data-table and bubble defaults do nothing, so an unoverridden call leaves dtWIP and the
        /// database unchanged.
        /// </summary>
        public virtual void updateDataTable(string table) { }
        public virtual void fillTable(string table) { }
        public virtual void addDB(piDataBubble db) { }
        private delegate void addDBsCallBack(List<piDataBubble> dbs, string table);
        public virtual void addDBs(List<piDataBubble> dbs, string table) { }
        #endregion
    }
}
