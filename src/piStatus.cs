/*
 * Defines a status item that adds nothing to piBaseXML, and its collection, which reports the
 * "status" object type and builds a fresh piStatus whenever createObject is called.
 */
using System.ComponentModel;
using Microsoft.Win32;

namespace bralaVo
{
    public class piStatus : piBaseXML
    {
        #region Constructor and Destructor
        public piStatus()
            : base(null)
        {
        }
        #endregion
    }

    public class piStatusCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "status"; } }
        public override piBaseXML createObject()
        {
            return new piStatus();
        }
        #region Constructor and Destructor
        public piStatusCollection()
        {
        }
        #endregion
    }
}
