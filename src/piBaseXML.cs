/*
 * A lighter XML base with public id, name and objectType fields and lower-case helper names. Its
 * addItem overloads build child elements the same way as piBaseObject's AddItem: trimmed text, 1
 * or 0 for bools, and attributes for colours and fonts. toXML writes only a name element, spelt
 * "name" here and not "Name", and leaves id and objectType out. The two fromXML overloads read
 * that element back, and one of them can turn the text &#44; into a comma.
 */
using System;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml;

namespace bralaVo
{
    public class piBaseXML
    {
        public const string ITEM_NAME = "name";
        public const string ITEM_ID = "id";
        /// <summary>
        /// piBaseXMLCollection.fromID and idFromName match entries on this field.
        /// </summary>
        public int id;
        public string name;
        public string objectType;

        public piBaseXML()
        {
        }

        /// <summary>
        /// objectType is stored as given; the parameterless constructor leaves it null.
        /// </summary>
        public piBaseXML(string objectType)
        {
            this.objectType = objectType;
        }


        //support functions to add items to an XML object
        public XmlNode addItem(ref XmlDocument xd, ref XmlNode xnMain, String item, String value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            xn.InnerText = value.Trim();
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode addItem(ref XmlDocument xd, ref XmlNode xnMain, String item, Guid value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            xn.InnerText = value.ToString().Trim();
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode addItem(ref XmlDocument xd, ref XmlNode xnMain, String item, int value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            xn.InnerText = value.ToString().Trim();
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode addItem(ref XmlDocument xd, ref XmlNode xnMain, String item, bool value)
        {
            XmlNode xn = xd.CreateNode(XmlNodeType.Element, item, "");
            // Bools are stored as 1 or 0, as in piBaseObject.
            xn.InnerText = (value == true) ? "1" : "0";
            xnMain.AppendChild(xn);
            return xn;
        }
        public XmlNode addItem(ref XmlDocument xd, ref XmlNode xnMain, String item, Color value)
        {
            XmlNode xnColor = xd.CreateNode(XmlNodeType.Element, item, "");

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
        public XmlNode addItem(ref XmlDocument xd, ref XmlNode xnMain, String item, Font value)
        {
            XmlNode xnFont = xd.CreateNode(XmlNodeType.Element, item, "");

            XmlAttribute xa = xd.CreateAttribute("Name");
            xa.Value = value.Name;
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("Size");
            // Size follows the current culture's number format, because it uses the float's
            // default ToString.
            xa.Value = value.Size.ToString();
            xnFont.Attributes.Append(xa);
            xa = xd.CreateAttribute("Style");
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

        public virtual void toXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            // name must not be null, since addItem trims it.
            XmlNode xn = this.addItem(ref xd, ref xnMain, ITEM_NAME, this.name);
        }

        public virtual void fromXML(XmlNode pxn)
        {
            if (pxn == null)
                return;
            XmlNode xn = pxn.SelectSingleNode(ITEM_NAME);
            if (xn != null)
                this.name = xn.InnerText;
        }
        /// <summary>
        /// A call with one argument binds to the overload above, because C# prefers the candidate
        /// with no omitted optional parameters. This overload therefore runs only when
        /// removeCommaDash is passed explicitly.
        /// </summary>
        public virtual void fromXML(XmlNode pxn, bool removeCommaDash = false)
        {
            if (pxn == null)
                return;
            XmlNode xn = pxn.SelectSingleNode(ITEM_NAME);
            if (xn != null)
                this.name = removeCommaDash == false ? xn.InnerText : xn.InnerText.Replace("&#44;", ",");
        }
    }
}
