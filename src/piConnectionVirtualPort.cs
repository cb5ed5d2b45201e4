using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml;

namespace bralaVo
{
    public class piConnectionVirtualPort : piConnection
    {
        public const string ITEM_VIRTUAL_PORT = "VirtualPort";
        private string _comPort;
        [System.ComponentModel.DisplayName("VirtualPort")]
        public string comPort
        {
            get
            {
                return _comPort;
            }
            set
            {
                _comPort = value;
            }
        }

        private SerialPort sp;

        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            XmlNode xnCon = xd.CreateNode(XmlNodeType.Element, THIS_OBJECT_NAME, "");
   
            XmlAttribute thisType = xd.CreateAttribute(ITEM_CONNECTION_TYPE);
            thisType.InnerText = connectionType;
            xnCon.Attributes.Append(thisType);

            XmlNode xnPort = xd.CreateNode(XmlNodeType.Element, ITEM_VIRTUAL_PORT, "");
            XmlNode xnPortV = xd.CreateNode(XmlNodeType.Element, "value", "");
            xnPortV.InnerText = comPort;
            xnPort.AppendChild(xnPortV);
            xnCon.AppendChild(xnPort);

            xnMain.AppendChild(xnCon);
        }

        public override void FromXML(XmlNode pxn)
        {
            XmlNode xnPortV = pxn.SelectSingleNode(ITEM_VIRTUAL_PORT + "/value");
            comPort = xnPortV.InnerText;
        }

        public override void reset()
        {
            if (sp != null && sp.IsOpen == true)
            {
                sp.Close();
            }
        }

        public override piComMessage checkMessage()
        {
            return null;
        }

        public override piComMessage readMessage()
        {
            return null;
        }

        /* sendMessage attempts to send piCom message pcm to the connection.
         */
        public override bool sendMessage(piComMessage pcm)
        {
            return false;
        }

        public override void close()
        {
            if (sp != null && sp.IsOpen == true) sp.Close();
            return;
        }

        [System.ComponentModel.Browsable(false)]
        public override bool connected
        {
            get
            {
                return false;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override int bytesAvailable
        {
            get
            {
                return 0;
            }
        }

        public piConnectionVirtualPort()
        {
            sp = null;
        }
    }
}
