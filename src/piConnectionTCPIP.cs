/*
 * A connection that hands all its traffic to a piSocket. Reading and checking both ask the
 * socket's checkForMessage, sending goes through sendCommand, and the connection is connected
 * exactly when the socket says so. The socket reference sits behind a lock, but it must be
 * assigned before any of these calls, which all use it directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace bralaVo
{
    public class piConnectionTCPIP : piConnection
    {

        public const string ITEM_PORT = "Port";
        /// <summary>
        /// Saved to and loaded from XML by piConnectionFixedTCPIP.
        /// </summary>
        private int _port;
        [System.ComponentModel.DisplayName("Port")]
        public int port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        private piSocket _tcpSocket;
        private Object lockTcpSocket = new Object();
        [System.ComponentModel.Browsable(false)]
        public piSocket tcpSocket
        {
            get
            {
                lock (lockTcpSocket)
                {
                    return _tcpSocket;
                }
            }
            set
            {
                lock (lockTcpSocket)
                {
                    _tcpSocket = value;
                }
            }
        }

        public override piComMessage checkMessage()
        {
            // Makes the same call as readMessage.
            return tcpSocket.checkForMessage();
        }

        public override piComMessage readMessage()
        {
            return tcpSocket.checkForMessage();
        }

        /* sendMessage attempts to send piCom message pcm to the connection.
         *  - will return false if the socket is closed
         */
        public override bool sendMessage(piComMessage pcm)
        {
            if (!tcpSocket.Connected)
            {
                return false;
            }
            else
            {
                // A true result only means the message was handed to sendCommand.
                tcpSocket.sendCommand(pcm);
                return true;
            }
        }

        public override void close()
        {
            // An unconnected socket is left as it is.
            if (tcpSocket.Connected)
            {
                tcpSocket.Close();
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override bool connected
        {
            get
            {
                if (!tcpSocket.Connected) return false;
                else return true;
            }
        }

        public piConnectionTCPIP()
        {
            return;
        }
    }
}
