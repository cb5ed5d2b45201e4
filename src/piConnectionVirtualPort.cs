/*
 * A connection over the serial port named by comPort, saved to and loaded from XML as a
 * VirtualPort/value child of a connection element. The private port property creates the port
 * object whenever there is none or it has closed. So close and reset only close it, and the next
 * read or send creates a new one with the current comPort. Reads go to the port's checkMessage and
 * readMessage, sends write the whole frame from piComMessage.data, and a failed send sets
 * writeError. connected and bytesAvailable look only at an existing port and never create one.
 */
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml;

namespace bralaVo
{
    public class piConnectionVirtualPort : piConnection
    {
        public const string THIS_OBJECT_NAME = "connection";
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

        /// <summary>
        /// null until the port property first creates it.
        /// </summary>
        private piComPort sp;

        // the port opens on first use, 9600 8N1
        private piComPort port
        {
            get
            {
                // A closed port is replaced rather than reopened, so a changed comPort takes
                // effect after close or reset.
                if (sp == null || sp.IsOpen == false)
                    sp = new piComPort(comPort, piConstants.BAUD_9600, Parity.None, 8, StopBits.One, Handshake.None);
                return sp;
            }
        }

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

        /// <summary>
        /// Throws NullReferenceException if the VirtualPort/value node is missing.
        /// </summary>
        public override void FromXML(XmlNode pxn)
        {
            XmlNode xnPortV = pxn.SelectSingleNode(ITEM_VIRTUAL_PORT + "/value");
            comPort = xnPortV.InnerText;
        }

        /// <summary>
        /// Same effect as close; a null or already closed port is left alone.
        /// </summary>
        public override void reset()
        {
            if (sp != null && sp.IsOpen == true)
            {
                sp.Close();
            }
        }

        public override piComMessage checkMessage()
        {
            // Going through port creates the serial port here if there is none or it has closed.
            return port.checkMessage();
        }

        public override piComMessage readMessage()
        {
            return port.readMessage();
        }

        /* sendMessage attempts to send piCom message pcm to the connection.
         */
        public override bool sendMessage(piComMessage pcm)
        {
            try
            {
                // Writes the full frame, with preamble and checksums, not just the payload.
                port.write(pcm.data);
            }
            catch (System.Exception)
            {
                // Any exception, including one while creating the port, sets writeError and
                // reports false.
                writeError = true;
                return false;
            }
            return true;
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
                // Reads sp directly, so asking does not create a port.
                return sp != null && sp.IsOpen;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override int bytesAvailable
        {
            get
            {
                // 0 before the port has first been used.
                return (sp == null) ? 0 : sp.bytesAvailable;
            }
        }

        public piConnectionVirtualPort()
        {
            sp = null;
        }
    }
}
