/*
 * Represents a template that carries a translator id and displays that translator's name, with
 * static lookups into the current device's template collection. fromID only searches and returns
 * the NO_TEMPLATE sentinel when nothing matches, while fromName adds a new template for a name the
 * device does not yet hold. fromXML reads the translator id, and the collection creates empty
 * templates under the "template" object type.
 */
using System.Xml;
using System.ComponentModel;

namespace bralaVo
{
    public class piTemplate : piBaseXML
    {
        public const string ITEM_TRANSLATORID = "translatorID";

        /// <summary>
        /// Set only from XML; translatorName uses it to find the matching translator.
        /// </summary>
        private int _translatorID;
        #region Properties
        [DisplayName("Translator Name")]
        [ReadOnly(true)]
        public string translatorName
        {
            get
            {
                string s = "";
                // Scans all of the gateway's translators: if several share the id, the last one's
                // name wins, and no match gives an empty string.
                foreach (piTranslator pt in bralaVo.pGateway.translators)
                {
                    if (pt.id == _translatorID)
                        s = pt.name;
                }
                return s;
            }
        }
        #endregion
        #region Lookups
        /// <summary>
        /// Shared sentinel with id -1 that both lookups return instead of null.
        /// </summary>
        public static piTemplate NO_TEMPLATE = new piTemplate() { id = -1 };

        /// <summary>
        /// The current device's template with this id, or NO_TEMPLATE.
        /// </summary>
        public static piTemplate fromID(int id)
        {
            piDevice pd = piDevice.currentDevice;
            // No current device, no template list, no match, or an entry that is not a piTemplate
            // all give NO_TEMPLATE.
            piTemplate pt = (pd == null || pd.templates == null) ? null : pd.templates.fromID(id) as piTemplate;
            return pt ?? NO_TEMPLATE;
        }

        /// <summary>
        /// The current device's template of this name; a name it does not hold yet is added to
        /// its templates under a new id.
        /// </summary>
        public static piTemplate fromName(string name)
        {
            piDevice pd = piDevice.currentDevice;
            if (pd == null || pd.templates == null)
                return NO_TEMPLATE;
            piTemplate pt = pd.templates.fromName(name) as piTemplate;
            if (pt == null)
            {
                // The new id is one above the highest existing id, so ids 0, 4 and 2 give 5, and
                // an empty collection gives 0.
                int id = 0;
                foreach (piBaseXML itm in pd.templates)
                    if (itm != null && itm.id >= id)
                        id = itm.id + 1;
                pt = new piTemplate() { id = id, name = name };
                pd.templates.Add(pt);
            }
            return pt;
        }
        #endregion
        #region Overridden Methods
        /// <summary>
        /// Shows the translator's name rather than the template's own name.
        /// </summary>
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
                            // int.Parse throws on empty or non-numeric text, which ends the load.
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
