/*
 * Names the fixed set of process stages and maps between their numeric ids and display names,
 * alongside a few static settings for the database location. A piProcess is either built empty or
 * built from a message property whose first two bytes hold the id and whose remaining bytes, if
 * any, hold the name. piProcessCollection reports the "process" object type and creates empty
 * piProcess objects.
 */
using System;
using System.ComponentModel;
using System.Text;
using Microsoft.Win32;

namespace bralaVo
{
    public class piProcess : piBaseXML
    {
        /// <summary>
        /// Process Id enum
        /// </summary>
        public enum ID
        {
            /// <summary>
            /// UNKNOWN
            /// </summary>
            UNKNOWN = 0,
            /// <summary>
            /// Accession
            /// </summary>
            ACCESSION = 1,
            /// <summary>
            /// Tissue Bank
            /// </summary>
            TISSUE_BANK = 2,
            /// <summary>
            /// Grossing
            /// </summary>
            GROSSING = 3,
            /// <summary>
            /// Sectioning
            /// </summary>
            SECTIONING = 4,
            /// <summary>
            /// Staining
            /// </summary>
            STAINING = 5,
            /// <summary>
            /// Pathology
            /// </summary>
            PATHOLOGY = 6,
            /// <summary>
            /// Archive
            /// </summary>
            ARCHIVE = 7
        }

        #region Environment
        // set by piFiles.init() from config.xml
        public static string baseProcessName = piFiles.APPLICATION_NAME;
        public const int DEVICE_TYPE_STANDALONE = 0;
        public static int deviceType = DEVICE_TYPE_STANDALONE;
        public static string DB_FILENAME = "gateWEIGHERstandalone.db";
        /// <summary>
        /// Computed once when the type is initialized, so assigning DB_FILENAME later leaves dbPath
        /// unchanged.
        /// </summary>
        public static string dbPath = piFiles.PATH_DATA + DB_FILENAME;
        #endregion

        #region Names
        // the names of ID's values, in their order
        private static readonly string[] NAMES = { "Unknown", "Accession", "Tissue Bank", "Grossing",
            "Sectioning", "Staining", "Pathology", "Archive" };

        /// <summary>
        /// Out-of-range ids fall back to "Unknown": 3 gives "Grossing", while 0, -1 or 8 all give
        /// "Unknown".
        /// </summary>
        public static string nameFromID(int id)
        {
            return (id > 0 && id < NAMES.Length) ? NAMES[id] : NAMES[(int)ID.UNKNOWN];
        }

        /// <summary>
        /// Exact, case-sensitive match against NAMES, so "Tissue Bank" gives 2 but "tissue bank"
        /// gives 0, the UNKNOWN value.
        /// </summary>
        public static int idFromName(string name)
        {
            int id = Array.IndexOf(NAMES, name);
            return (id < 0) ? (int)ID.UNKNOWN : id;
        }
        #endregion

        #region Constructor and Destructor
        public piProcess()
            : base(null)
        {
        }

        // from a message property: the id (2 bytes) followed by the name
        public piProcess(byte[] val)
            : base(null)
        {
            // BitConverter reads in the machine's byte order, so on a little-endian machine the
            // bytes 03 00 give id 3; fewer than two bytes leave the id UNKNOWN.
            id = (val.Length >= 2) ? BitConverter.ToUInt16(val, 0) : (int)ID.UNKNOWN;
            // With exactly two bytes there is no name text, so the bytes 03 00 are named
            // "Grossing" from NAMES; any bytes after the first two are read as ASCII.
            name = (val.Length > 2) ? Encoding.ASCII.GetString(val, 2, val.Length - 2) : nameFromID(id);
        }
        #endregion
    }

    public class piProcessCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "process"; } }
        public override piBaseXML createObject()
        {
            return new piProcess();
        }
        #region Constructor and Destructor
        public piProcessCollection() 
        {
        }
        #endregion
    }
}
