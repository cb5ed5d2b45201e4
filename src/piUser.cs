/*
 * Defines a user item that adds nothing to piBaseXML, and its collection, which reports the "user"
 * object type and builds a fresh piUser whenever createObject is called.
 */
using System.ComponentModel;
using Microsoft.Win32;

namespace bralaVo
{
    public class piUser : piBaseXML
    {
        #region Constructor and Destructor
        public piUser()
            : base(null)
        {
        }
        #endregion
    }

    public class piUserCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "user"; } }
        public override piBaseXML createObject()
        {
            return new piUser();
        }
        #region Constructor and Destructor
        public piUserCollection() 
        {
        }
        #endregion
    }
}
