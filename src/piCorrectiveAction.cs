/*
 * Defines a corrective-action item that adds nothing to piBaseXML, and its collection, which
 * reports the "correctiveAction" object type and builds a fresh, empty piCorrectiveAction each
 * time createObject is called.
 */
using System.ComponentModel;
using Microsoft.Win32;

namespace bralaVo
{
    public class piCorrectiveAction : piBaseXML
    {
        #region Constructor and Destructor
        public piCorrectiveAction()
            : base(null)
        {
        }
        #endregion
    }

    public class piCorrectiveActionCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "correctiveAction"; } }
        public override piBaseXML createObject()
        {
            return new piCorrectiveAction();
        }
        #region Constructor and Destructor
        public piCorrectiveActionCollection()
        {
        }
        #endregion
    }
}
