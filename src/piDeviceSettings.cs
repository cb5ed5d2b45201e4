/*
 * Holds a piDevice's settings behind one shared lock, writes them as child items of the device's
 * XML node, and drives two exchanges with the device. Before a run, sendOrderedXMLs resends every
 * file the device ordered through processOrderedXML and restarts the confirmation count and timer.
 * processOrderedXML then counts confirmations, and getIncomingXMLTimeOut reports when more than
 * ten seconds have passed since that restart. For a test, clearCacheGetSample refills the sample
 * cache and zeroes totalSlidesSent, and testModeWaitDataOnPrinter alternates between asking the
 * printer for its count and reading the answer until the count reaches totalSlidesSent or the wait
 * times out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Xml;

namespace bralaVo
{
    // piDevice's settings (identity, serial line, log-in), its XML, the pre-run steps and the
    // steps of the test cycle
    public partial class piDevice
    {
        public const string ITEM_NO_IMAGE_UPDATE = "noImageUpdate";
        public const string ITEM_NAME_PREFIX_COM = "COM Device ";
        public const string ITEM_NAME_PREFIX_UNKNOWN = "Unknown ";

        /// <summary>
        /// Read by getIncomingXMLTimeOut and measured from the last sendOrderedXMLs call.
        /// </summary>
        public const int TIMEOUT_INCOMING_XML_SECONDS = 10;
        /// <summary>
        /// Read by testModeWaitDataOnPrinter; elapsed ticks are cut to whole seconds before the
        /// "&gt; 10" test, so the wait fails only after 11 whole seconds.
        /// </summary>
        public const int TIMEOUT_COUNT_RESULT_SECONDS = 10;

        private Object lockMacAddress = new object();
        private Object lockIPAddress = new object();
        private Object lockHopperToken = new object();
        private Object lockConnectionType = new object();
        private Object lockErrorString = new object();
        private Object lockID = new object();
        private Object lockConnected = new object();
        private Object lockDataSource = new object();
        private Object lockProcessID = new object();
        /// <summary>
        /// Guards every settings backing field in this file, so each single read or write is
        /// atomic; reading several settings in a row can still see a change made between them.
        /// </summary>
        private Object lockSettings = new object();
        /// <summary>
        /// Held while orderedXMLs, the received flags and _orderedXMLSsetCount change, so a
        /// confirmation arriving during sendOrderedXMLs waits until the reset and resend are done.
        /// </summary>
        private Object lockOrderedXMLs = new object();
        private Object lockQuitTest = new object();

        [Browsable(false)]
        public Gateway parentGateway;

        private Color _deviceColor = Color.Black;

        [DisplayName("Color"), Category(CAT_DEVICE)]
        public Color deviceColor
        {
            get { lock (lockSettings) { return _deviceColor; } }
            set { lock (lockSettings) { _deviceColor = value; } }
        }

        #region identity
        private string _identity = string.Empty;
        private string _description = string.Empty;
        private bool _devicePrompt;
        private bool _encrypt;
        private string _phoneNum = string.Empty;
        private string _airNum = string.Empty;

        [ReadOnly(true), DisplayName("Identity"), Category(CAT_DEVICE_INFO)]
        public string identity
        {
            get { lock (lockSettings) { return _identity; } }
            set { lock (lockSettings) { _identity = value; } }
        }

        private string _userName = string.Empty;

        [Browsable(false)]
        public string userName
        {
            get { lock (lockSettings) { return _userName; } }
            set { lock (lockSettings) { _userName = value; } }
        }

        private string _password = string.Empty;

        [Browsable(false)]
        public string password
        {
            get { lock (lockSettings) { return _password; } }
            set { lock (lockSettings) { _password = value; } }
        }

        private string _IPPort = string.Empty;

        [Browsable(false)]
        public string IPPort
        {
            get { lock (lockSettings) { return _IPPort; } }
            set { lock (lockSettings) { _IPPort = value; } }
        }

        private string _hubName = string.Empty;

        [Browsable(false)]
        public string hubName
        {
            get { lock (lockSettings) { return _hubName; } }
            set { lock (lockSettings) { _hubName = value; } }
        }

        private string _hubPort = string.Empty;

        [Browsable(false)]
        public string hubPort
        {
            get { lock (lockSettings) { return _hubPort; } }
            set { lock (lockSettings) { _hubPort = value; } }
        }
        #endregion

        #region serial settings
        private string _comPort = string.Empty;

        [DisplayName("COM Port"), Category(CAT_CONNECTION)]
        public string comPort
        {
            get { lock (lockSettings) { return _comPort; } }
            set { lock (lockSettings) { _comPort = value; } }
        }

        /// <summary>
        /// Together the defaults give 9600 baud, 8 data bits, no parity, one stop bit and no
        /// handshake.
        /// </summary>
        private int _baudRate = piConstants.BAUD_9600;

        [DisplayName("Baud Rate"), Category(CAT_CONNECTION)]
        public int baudRate
        {
            get { lock (lockSettings) { return _baudRate; } }
            set { lock (lockSettings) { _baudRate = value; } }
        }

        // the names of System.IO.Ports' Parity, StopBits and Handshake values
        private string _parity = Parity.None.ToString();

        [DisplayName("Parity"), Category(CAT_CONNECTION)]
        public string parity
        {
            get { lock (lockSettings) { return _parity; } }
            set { lock (lockSettings) { _parity = value; } }
        }

        private int _dataBits = 8;

        [DisplayName("Data Bits"), Category(CAT_CONNECTION)]
        public int dataBits
        {
            get { lock (lockSettings) { return _dataBits; } }
            set { lock (lockSettings) { _dataBits = value; } }
        }

        private string _stopBits = StopBits.One.ToString();

        [DisplayName("Stop Bits"), Category(CAT_CONNECTION)]
        public string stopBits
        {
            get { lock (lockSettings) { return _stopBits; } }
            set { lock (lockSettings) { _stopBits = value; } }
        }

        private string _handshake = Handshake.None.ToString();

        [DisplayName("Handshake"), Category(CAT_CONNECTION)]
        public string handshake
        {
            get { lock (lockSettings) { return _handshake; } }
            set { lock (lockSettings) { _handshake = value; } }
        }
        #endregion

        public void logText(bool echo, string text, bool eventLog)
        {
            // Prefixes the device's Name, so for a device named X the text "new device" is logged
            // as "X: new device".
            piSocketManager.logText(echo, Name + ": " + text, eventLog);
        }

        #region XML
        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            // The base writes its items first; every item below is appended after them under the
            // same node.
            base.ToXML(ref xd, ref xnMain);

            // A null connectionType is written as piConnection.NONE, and null MAC, IP and hopper
            // values below as empty strings, so each item is always present.
            AddItem(ref xd, ref xnMain, ITEM_TYPE, (string)connectionType ?? piConnection.NONE);
            AddItem(ref xd, ref xnMain, ITEM_IDENTITY, identity);
            AddItem(ref xd, ref xnMain, ITEM_DESCRIPTION, _description);
            // FromXML reads these with Boolean.Parse, so not as AddItem's "1"/"0"
            AddItem(ref xd, ref xnMain, ITEM_DEVICE_PROMPT, _devicePrompt.ToString());
            AddItem(ref xd, ref xnMain, ITEM_MAC_ADDRESS, macAddress ?? string.Empty);
            AddItem(ref xd, ref xnMain, ITEM_IP_ADDRESS, IPAddress ?? string.Empty);
            AddItem(ref xd, ref xnMain, ITEM_HOPPER_TOKEN, hopperToken ?? string.Empty);
            AddItem(ref xd, ref xnMain, ITEM_ENCRYPT, _encrypt.ToString());
            AddItem(ref xd, ref xnMain, ITEM_USER_NAME, userName);
            AddItem(ref xd, ref xnMain, ITEM_PASSWORD, password);
            AddItem(ref xd, ref xnMain, ITEM_IP_PORT, IPPort);
            AddItem(ref xd, ref xnMain, ITEM_PHONE_NUM, _phoneNum);
            AddItem(ref xd, ref xnMain, ITEM_AIR_NUM, _airNum);
            AddItem(ref xd, ref xnMain, ITEM_COM_PORT, comPort);
            AddItem(ref xd, ref xnMain, ITEM_BAUD_RATE, baudRate);
            AddItem(ref xd, ref xnMain, ITEM_PARITY, parity);
            AddItem(ref xd, ref xnMain, ITEM_DATA_BITS, dataBits);
            AddItem(ref xd, ref xnMain, ITEM_STOP_BITS, stopBits);
            AddItem(ref xd, ref xnMain, ITEM_HAND_SHAKE, handshake);
            AddItem(ref xd, ref xnMain, ITEM_HUB_NAME, hubName);
            AddItem(ref xd, ref xnMain, ITEM_HUB_PORT, hubPort);
            AddItem(ref xd, ref xnMain, ITEM_PROCESS_ID, _processID);

            // This node is written even without a data source; its type child is empty when there
            // is no source or the source has no type, and the source's own items are nested under
            // it only when it exists.
            XmlNode xnDataSource = AddItem(ref xd, ref xnMain, ITEM_DATASOURCE, string.Empty);
            AddItem(ref xd, ref xnDataSource, piDataSource.ITEM_DATA_SOURCE_TYPE, (dataSource == null) ? string.Empty : dataSource.type ?? string.Empty);
            if (dataSource != null)
                dataSource.ToXML(ref xd, ref xnDataSource);

            AddItem(ref xd, ref xnMain, ITEM_DEVICE_TYPE_ID, _deviceTypeID);
            AddItem(ref xd, ref xnMain, ITEM_ENABLED, enabled.ToString());
            AddItem(ref xd, ref xnMain, ITEM_DEFAULT_TEMPLATE_ID, _defaultTemplateID);
            // Written as "True" only when an archive exists and its type is ARCHIVE_TYPE_ON; a
            // missing archive gives "False".
            AddItem(ref xd, ref xnMain, ITEM_ARCHIVE_ENABLED, (_archive != null && _archive.type == piArchive.ARCHIVE_TYPE_ON).ToString());

            // Falling back to piTranslator.NO_TRANSLATOR means a process config id is written even
            // without a data source or translator.
            piTranslator tr = (dataSource == null || dataSource.translator == null) ? piTranslator.NO_TRANSLATOR : dataSource.translator;
            AddItem(ref xd, ref xnMain, ITEM_PROCESS_CONFIG_NAME, tr.id);
        }
        #endregion

        #region pre-run
        private int _orderedXMLSsetCount;
        private DateTime incomingXMLTimer = DateTime.Now;

        // ordered XMLs the device has confirmed (take lockOrderedXMLs)
        [Browsable(false)]
        public int orderedXMLSsetCount
        {
            get { return _orderedXMLSsetCount; }
        }

        [Browsable(false)]
        public bool getIncomingXMLTimeOut
        {
            // True once more than ten seconds have passed since incomingXMLTimer was set, at
            // object creation or by the last sendOrderedXMLs.
            get { return (DateTime.Now - incomingXMLTimer).TotalSeconds > TIMEOUT_INCOMING_XML_SECONDS; }
        }

        // sends the device each XML it ordered, from its XML folder, and waits for their confirmations
        public void sendOrderedXMLs()
        {
            lock (lockOrderedXMLs)
            {
                // Restarting the count and timer before resending keeps confirmations of an
                // earlier round out of this one.
                _orderedXMLSsetCount = 0;
                incomingXMLTimer = DateTime.Now;

                foreach (piXMLOrder pxo in orderedXMLs)
                {
                    // Every order goes back to not received, even one whose file is missing; a
                    // missing file is skipped without error and nothing is sent for it.
                    pxo.received = false;

                    // The device's folder is named by id, or by identity when id is null.
                    string path = Path.Combine(piFiles.pathDataXML(id ?? identity), pxo.xmlFilename);
                    if (File.Exists(path))
                        send(new piComMessage((ushort)PIM.XML_FILE, File.ReadAllText(path)));
                }
            }
        }

        // a SEND_XML_VIA_ORDER from the device: an XML it orders, or confirms when already ordered
        public void processOrderedXML(piXMLOrder pxo)
        {
            lock (lockOrderedXMLs)
            {
                // Orders are matched by file name alone.
                piXMLOrder order = orderedXMLs.Find(o => o.xmlFilename == pxo.xmlFilename);

                // A file not yet ordered is only recorded; the count doesn't change.
                if (order == null)
                {
                    orderedXMLs.Add(pxo);
                }
                else if (!order.received)
                {
                    // Only the first confirmation per round counts: with three orders, two
                    // confirmations give 2 and a repeated one still gives 2, so the count never
                    // exceeds the number of orders.
                    order.received = true;
                    _orderedXMLSsetCount++;
                }
            }
        }

        // the ScreenUpdate*.ini files of the device's folder, each as a file to set
        public void sendScreenUpdateData()
        {
            string dir = piFiles.pathDevice(id ?? identity);

            // Without a device folder nothing is sent.
            if (!Directory.Exists(dir))
                return;

            foreach (string file in Directory.GetFiles(dir, "ScreenUpdate*.ini"))
            {
                // The payload is the file name, the member delimiter and then the file's whole
                // text.
                send(new piComMessage((ushort)PIM.SET_FILE, Path.GetFileName(file) + (char)piComMessage.cmdMemberDelim + File.ReadAllText(file)));
            }
        }
        #endregion

        #region tests
        private bool _quitTest;

        [Browsable(false)]
        public bool quitTest
        {
            // Its own lock, separate from lockSettings, so setting it doesn't wait on settings
            // access.
            get { lock (lockQuitTest) { return _quitTest; } }
            set { lock (lockQuitTest) { _quitTest = value; } }
        }

        // empties the device's cache and puts the test sample (piFiles.PATH_TEST) in it
        public void clearCacheGetSample()
        {
            string dir = piFiles.pathCacheSync(id ?? identity);

            // Creating a folder that already exists does nothing, so the delete loop always has a
            // folder to read.
            Directory.CreateDirectory(dir);

            // Only the folder's files are deleted; subfolders stay.
            foreach (string file in Directory.GetFiles(dir))
                File.Delete(file);

            // Without a test folder the cache is left empty.
            if (Directory.Exists(piFiles.PATH_TEST))
            {
                foreach (string file in Directory.GetFiles(piFiles.PATH_TEST))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }

            // Zeroes the sent count that testModeWaitDataOnPrinter compares the printer's count
            // against.
            totalSlidesSent = 0;
        }

        // asks the printer for its count until it holds what was sent; then the cycle starts again
        public void testModeWaitDataOnPrinter(piDevice pd)
        {
            // Works on pd, not this, and advances pd's sub-mode one step per call, so it must be
            // called again and again to finish.
            switch ((TEST_SUB_MODE)pd.testSubMode)
            {
                case TEST_SUB_MODE.GET_COUNT_RESULT:

                    if (!pd.countResultFlag)
                    {
                        // Whole seconds since the count was requested: 10.9 seconds truncate to 10
                        // and keep waiting, 11 moves to ERROR.
                        if ((DateTime.Now.Ticks - pd.getQueCountTicks) / TimeSpan.TicksPerSecond > TIMEOUT_COUNT_RESULT_SECONDS)
                        {
                            pd.testModeError = "No count from printer";
                            pd.testSubMode = (int)TEST_SUB_MODE.IDLE;
                            pd.testMode = (int)TEST_MODE.ERROR;
                        }
                        break;
                    }

                    // With 5 slides sent, a count of 3 goes back to GET_COUNT and asks again; a
                    // count of 5 or more restarts the cycle at START.
                    if (pd.countResult >= pd.totalSlidesSent)
                    {
                        pd.testSubMode = (int)TEST_SUB_MODE.IDLE;
                        pd.testMode = (int)TEST_MODE.START;
                    }
                    else
                    {
                        // GET_COUNT falls to the default branch on the next call, which sends a
                        // new request.
                        pd.testSubMode = (int)TEST_SUB_MODE.GET_COUNT;
                    }
                    break;

                default:

                    // Any other sub-mode, IDLE and GET_COUNT among them, clears the old answer and
                    // stamps the time before queueing, so GET_COUNT_RESULT never reads a stale
                    // count or start time.
                    pd.countResultFlag = false;
                    pd.getQueCountTicks = DateTime.Now.Ticks;
                    piSocketManager.instance().populateMessageQ(pd, new piComMessage(piComMessage.MessageType.GET_SLIDE_COUNT));
                    pd.testSubMode = (int)TEST_SUB_MODE.GET_COUNT_RESULT;
                    break;
            }
        }

        private void pd_PrintPage_bmp(object sender, PrintPageEventArgs e)
        {
            // Draws _bmp at the top-left corner of the margin area and prints a single page.
            e.Graphics.DrawImage(_bmp, e.MarginBounds.Location);
            e.HasMorePages = false;
        }
        #endregion
    }
}
