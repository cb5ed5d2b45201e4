using System.Xml;
using System.ComponentModel;

namespace bralaVo
{
    public class piTemplate : piBaseXML
    {
        public const string ITEM_TRANSLATORID = "translatorID";

        private int _translatorID;
        #region Properties
        [DisplayName("Translator Name")]
        [ReadOnly(true)]
        public string translatorName
        {
            get
            {
                string s = "";
                foreach (piTranslator pt in gw.translators)
                {
                    if (pt.Id == _translatorID)
                        s = pt.Name;
                }
                return s;
            }
        }
        #endregion
        #region Overridden Methods
        public override string ToString()
        {
            return translatorName;
        }

        #endregion
        #region XML Methods
        public override void fromXML(XmlNode pxn)
        {
            base.fromXML(pxn);
            if (pxn != null)
            {
                foreach (XmlNode xn in pxn.ChildNodes)
                {
                    switch (xn.Name)
                    {
                        case ITEM_TRANSLATORID:
                            _translatorID = int.Parse(xn.InnerText);                            
                            break;
                    }
                }
            }
        }
        #endregion Overridden Toxml And FromXML Methods
        #region Constructor and Destructor
        public piTemplate()
            : base(null)
        {
        }
        #endregion
    }
    public class piTemplateCollection : piBaseXMLCollection
    {
        #region Overridden Abstract Methods from piBaseXMLCollection
        [Browsable(false)]
        public override string objectType { get { return "template"; } }
        public override piBaseXML createObject()
        {
            return new piTemplate();
        }
        #endregion
        #region Constructor and Destructor
        public piTemplateCollection() 
        {
        }
        #endregion
    }
}
