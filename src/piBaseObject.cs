/*
 * Serves as the base of the settings objects, with a Name and ObjectType pair and XML helpers.
 * Each AddItem overload appends one child element to a parent node. Strings are written trimmed,
 * ints and Guids as text, bools as 1 or 0, and colours and fonts as attributes. Subclasses extend
 * the virtual ToXML and FromXML pair by calling the base first. StreamToString and
 * StreamFromString wrap that pair to turn an object into an XML string and back, with the root
 * element named after the runtime type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml;

namespace bralaVo
{
    public class piBaseObject
    {
        public const string ITEM_NAME = "Name";
        protected string _name;

        [Browsable(false)]
        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public const string ITEM_ID = "ID";

        // element names of a device's XML (piDevice.ToXML / FromXML)
        public const string ITEM_TYPE = "type";
        public const string ITEM_IDENTITY = "identity";
        public const string ITEM_DESCRIPTION = "description";
        public const string ITEM_DEVICE_PROMPT = "devicePrompt";
        public const string ITEM_MAC_ADDRESS = "macAddress";
        public const string ITEM_IP_ADDRESS = "IPAddress";
        public const string ITEM_HOPPER_TOKEN = "hopperToken";
        public const string ITEM_ENCRYPT = "encrypt";
        public const string ITEM_USER_NAME = "userName";
        public const string ITEM_PASSWORD = "password";
        public const string ITEM_IP_PORT = "IPPort";
        public const string ITEM_PHONE_NUM = "phoneNum";
        public const string ITEM_AIR_NUM = "airNum";
        public const string ITEM_COM_PORT = "comPort";
        public const string ITEM_BAUD_RATE = "baudRate";
        public const string ITEM_PARITY = "parity";
        public const string ITEM_DATA_BITS = "dataBits";
        public const string ITEM_STOP_BITS = "stopBits";
        public const string ITEM_HAND_SHAKE = "handshake";
        public const string ITEM_HUB_NAME = "hubName";
        public const string ITEM_HUB_PORT = "hubPort";
        public const string ITEM_PROCESS_ID = "processID";
        public const string ITEM_DATASOURCE = "dataSource";
        public const string ITEM_DEVICE_TYPE_ID = "deviceTypeID";
        public const string ITEM_ENABLED = "Enabled";
        public const string ITEM_DEFAULT_TEMPLATE_ID = "defaultTemplateID";
        public const string ITEM_ARCHIVE_ENABLED = "archive";
        public const string ITEM_PROCESS_CONFIG_NAME = "processConfigName";
        private string _objectType;

        [Browsable(false)]
        public virtual string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>
        /// Returns false at this level; a subclass can override it to report whether it refers to
        /// pibo.
        /// </summary>
        public virtual bool IsUsing(piBaseObject pibo)
        {
            return false;
        }

        //support functions to add items to an XML object
        public XmlNode AddItem(ref XmlDocument xd, ref XmlNode xnMain, String item, String value)
        {
            // The element is made in xd with an empty namespace, so xd must be the document that
            // owns xnMain or AppendChild rejects it.
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            // The value must not be null, since it is trimmed before use.
            xn.InnerText = value.Trim();
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode AddItem(ref XmlDocument xd, ref XmlNode xnMain, String item, Guid value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            xn.InnerText = value.ToString().Trim();
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode AddItem(ref XmlDocument xd, ref XmlNode xnMain, String item, int value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            xn.InnerText = value.ToString().Trim();
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode AddItem(ref XmlDocument xd, ref XmlNode xnMain, String item, bool value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            // Bools are stored as 1 or 0, not as True or False.
            xn.InnerText = (value == true) ? "1" : "0";
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode AddItem(ref XmlDocument xd, ref XmlNode xnMain, String item, Color value)
        {
            XmlNode xnColor = xd.CreateNode(XmlNodeType.Element, item, "");

            // The colour becomes four attributes, A, R, G and B, each a byte from 0 to 255 written
            // in decimal.
            XmlAttribute xa = xd.CreateAttribute("A");
            xa.Value = value.A.ToString();
            xnColor.Attributes.Append(xa);
            xa = xd.CreateAttribute("R");
            xa.Value = value.R.ToString();
            xnColor.Attributes.Append(xa);
            xa = xd.CreateAttribute("G");
            xa.Value = value.G.ToString();
            xnColor.Attributes.Append(xa);
            xa = xd.CreateAttribute("B");
            xa.Value = value.B.ToString();
            xnColor.Attributes.Append(xa);

            xnMain.AppendChild(xnColor);
            return xnColor;
        }
        public XmlNode AddItem(ref XmlDocument xd, ref XmlNode xnMain, String item, Font value)
        {
            XmlNode xnFont = xd.CreateNode(XmlNodeType.Element, item, "");

            XmlAttribute xa = xd.CreateAttribute("Name");
            xa.Value = value.Name;
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("Size");
            // Size uses the float's default ToString, so its text follows the current culture's
            // number format.
            xa.Value = value.Size.ToString();
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("Style");
            // Style and Unit are written as their numeric enum values, so Bold with Italic is
            // stored as 3.
            xa.Value = ((int)value.Style).ToString();
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("Unit");
            xa.Value = ((int)value.Unit).ToString();
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("GdiCharSet");
            xa.Value = value.GdiCharSet.ToString();
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("GdiVerticalFont");
            xa.Value = value.GdiVerticalFont ? "1" : "0";
            xnFont.Attributes.Append(xa);

            xnMain.AppendChild(xnFont);
            return xnFont;
        }

        public virtual void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            XmlNode xn = this.AddItem(ref xd, ref xnMain, ITEM_NAME, Name);
        }

        public virtual void FromXML(XmlNode pxn)
        {
            if (pxn == null)
                return;
            // SelectSingleNode looks for a direct child named Name; if there is none, Name is left
            // as it was.
            XmlNode xn = pxn.SelectSingleNode(ITEM_NAME);
            if (xn != null)
                Name = xn.InnerText;
        }

        public string StreamToString()
        {
            XmlDocument xd = new XmlDocument();
            // The root element takes the runtime type's name, such as piArchiveOn, and ToXML adds
            // the children under it.
            XmlNode xnMain = xd.CreateNode(XmlNodeType.Element, GetType().Name, "");
            xd.AppendChild(xnMain);
            ToXML(ref xd, ref xnMain);
            return xd.OuterXml;
        }
        public void StreamFromString(String xml)
        {
            // Null or empty input leaves the object as it is.
            if (String.IsNullOrEmpty(xml))
                return;
            XmlDocument xd = new XmlDocument();
            // A null XmlResolver keeps the parser from fetching external resources such as DTDs.
            xd.XmlResolver = null;
            xd.LoadXml(xml);
            // FromXML reads from the document element, the same root StreamToString makes, and the
            // root's own name is not checked.
            FromXML(xd.DocumentElement);
        }
    }
}
