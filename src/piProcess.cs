using System.ComponentModel;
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

        #region Constructor and Destructor
        public piProcess()
            : base(null)
        {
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
