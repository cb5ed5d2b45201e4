/*
 * A TCP/IP connection with a fixed address and port, saved to and loaded from XML. ToXML writes a
 * connection element with the type as an attribute and Port and IPAddress children, each holding
 * its text in a value child. FromXML reads those two children back and needs both to be present.
 * Sending and receiving come unchanged from piConnectionTCPIP.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Xml;

namespace bralaVo
{
    public class piConnectionFixedTCPIP : piConnectionTCPIP
    {
        public const string THIS_OBJECT_NAME = "connection";
        public const string ITEM_IP_ADDRESS = "IPAddress";
        private string _ipAddress;
        [System.ComponentModel.DisplayName("IP Address")]
        public string ipAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
            }
        }

        public piConnectionFixedTCPIP()
        {
            return;
        }

        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            XmlNode xnCon = xd.CreateNode(XmlNodeType.Element, THIS_OBJECT_NAME, "");

            XmlAttribute thisType = xd.CreateAttribute(ITEM_CONNECTION_TYPE);
            thisType.InnerText = connectionType;
            xnCon.Attributes.Append(thisType);

            XmlNode xnPort = xd.CreateNode(XmlNodeType.Element, ITEM_PORT, "");
            XmlNode xnPortV = xd.CreateNode(XmlNodeType.Element, "value", "");
            // Written as text with Convert.ToString and read back with Convert.ToInt32.
            xnPortV.InnerText = Convert.ToString(port);
            xnPort.AppendChild(xnPortV);
            xnCon.AppendChild(xnPort);

            XmlNode xnIP = xd.CreateNode(XmlNodeType.Element, ITEM_IP_ADDRESS, "");
            XmlNode xnIPv = xd.CreateNode(XmlNodeType.Element, "value", "");
            xnIPv.InnerText = ipAddress;
            xnIP.AppendChild(xnIPv);
            xnCon.AppendChild(xnIP);

            xnMain.AppendChild(xnCon);
        }

        /// <summary>
        /// A missing Port/value or IPAddress/value node throws NullReferenceException. A port that
        /// is not a whole number throws from Convert.ToInt32.
        /// </summary>
        public override void FromXML(XmlNode pxn)
        {
            XmlNode xnPortV = pxn.SelectSingleNode(ITEM_PORT + "/value");
            string sPort = xnPortV.InnerText;
            port = Convert.ToInt32(sPort);

            XmlNode xnIPv = pxn.SelectSingleNode(ITEM_IP_ADDRESS + "/value");
            ipAddress = xnIPv.InnerText;
        }
    }
}
