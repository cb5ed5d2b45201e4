using System;
using System.Drawing;
using System.Xml;

namespace bralaVo
{
    /// <summary>
    /// Text forms of values that the environment keeps in its XML.
    /// </summary>
    public class CTextUtil
    {
        static ColorConverter colorConverter = new ColorConverter();

        public static string color2String(Color value)
        {
            return colorConverter.ConvertToInvariantString(value);
        }

        public static Color string2Color(string text)
        {
            return (Color)colorConverter.ConvertFromInvariantString(text);
        }
    }

    /// <summary>
    /// appendChild(ref xd, item, value) adds an element named item holding value as its text.
    /// </summary>
    public static class XmlNodeExtensions
    {
        public static XmlNode appendChild(this XmlNode xnMain, ref XmlDocument xd, string item, string value)
        {
            XmlNode xn = xd.CreateElement(item);
            xn.InnerText = value;
            xnMain.AppendChild(xn);
            return xn;
        }

        public static XmlNode appendChild(this XmlNode xnMain, ref XmlDocument xd, string item, Guid value)
        {
            return xnMain.appendChild(ref xd, item, value.ToString());
        }

        public static XmlNode appendChild(this XmlNode xnMain, ref XmlDocument xd, string item, bool value)
        {
            return xnMain.appendChild(ref xd, item, value ? "true" : "false");
        }

        public static XmlNode appendChild(this XmlNode xnMain, ref XmlDocument xd, string item, int value)
        {
            return xnMain.appendChild(ref xd, item, value.ToString());
        }

        public static XmlNode appendChild(this XmlNode xnMain, ref XmlDocument xd, string item, Color value)
        {
            return xnMain.appendChild(ref xd, item, CTextUtil.color2String(value));
        }
    }
}
