/*
 * Tracks XML orders by bare file name in a shared static list and records which of them have been
 * received. fromXMLString builds an order from a small XML document, setOrderReceived marks the
 * matching entry, and isAllOrdersReceived reports whether every entry is marked.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace bralaVo
{
    public class piXMLOrder
    {        
        public static List<piXMLOrder> orders = new List<piXMLOrder>();

        /// <summary>
        /// Guards both per-order fields, which different callers read and set.
        /// </summary>
        private object lockOrder = new object();
        private bool _received;
        private string _xmlFilename;

        public bool received
        {
            get
            {
                bool rec = false;
                lock (lockOrder)
                {
                    rec = _received;
                }
                return rec;
            }
            set
            {
                lock (lockOrder)
                {
                    _received = value;
                }
            }
        }
        public string xmlFilename
        {
            get
            {
                string filename = "";
                lock (lockOrder)
                {
                    filename = _xmlFilename;
                }
                return filename;
            }
            set
            {
                // Only the file name is kept, so "orders\a.xml" is stored as "a.xml" and lookups
                // must use bare names.
                FileInfo fi = new FileInfo(value);
                lock (lockOrder)
                {
                    _xmlFilename = fi.Name;
                }
            }
        }

        public piXMLOrder(string xmlFilename)
        {
            // A null or empty name is never passed to the setter, which leaves the stored name
            // null.
            if (!string.IsNullOrEmpty(xmlFilename))
                this.xmlFilename = xmlFilename;
            received = false;
        }
        public const string ITEM_XML_FILENAME = "xmlFilename";

        /// <summary>
        /// The order that a device's SEND_XML_VIA_ORDER content names, e.g.
        /// &lt;xmlOrder&gt;&lt;xmlFilename&gt;a.xml&lt;/xmlFilename&gt;&lt;/xmlOrder&gt;; null when it names none.
        /// </summary>
        public static piXMLOrder fromXMLString(string xml)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the document
                // loads.
                xd.XmlResolver = null;
                xd.LoadXml(xml);
                // Only a direct child of the root element named xmlFilename counts, and an empty
                // one returns null just like a missing one.
                XmlNode xn = xd.DocumentElement[ITEM_XML_FILENAME];
                if (xn != null && xn.InnerText.Length > 0)
                    return new piXMLOrder(xn.InnerText);
            }
            catch (XmlException) { }
            return null;
        }
        public static void setOrderReceived(string xmlFilename)
        {
            foreach (piXMLOrder x in orders)
            {
                // Compares against the stored bare names and marks only the first match; an
                // unknown name changes nothing.
                if (x.xmlFilename == xmlFilename)
                {
                    x.received = true;
                    break;
                }
            }
        }
        public static bool isAllOrdersReceived()
        {
            // An empty list counts as all received.
            bool received = true;
            foreach (piXMLOrder x in orders)
            {
                if (x.received == false)
                {
                    received = x.received;
                    break;
                }
            }
            return received;
        }
     }
}
