/*
 * Models one device: it keeps the device's settings and live state behind per-field locks,
 * converts device-type numbers to names and back, and runs a background thread that drives the
 * connection through the MODE state machine. Callers queue messages with send or sendMessage,
 * which also set the mode to RUNNING. Every 25 ms, manageConnection looks at the head of that same
 * queue, passes it to handleIncomingMessage, then steps the mode through pre-run setup, the
 * keep-alive exchange, closing and exit. start registers a COM port client with piSocketManager
 * and launches the thread; close and closeAll raise quit, which steers the loop through CLOSE to
 * EXIT. FromXML fills the settings from a stored device element, and manageTests runs a separate
 * TEST_MODE loop that requests slide counts, feeds files through piSocketManager and coordinates
 * with its testSemaphore.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace bralaVo
{
    public partial class piDevice : piBaseObject
    {
        /// <summary>
        /// Names returned and accepted by deviceNameFromID and deviceIDFromName; each matches one
        /// DEVICE_TYPE member, and "Unknown" is also the name any unmatched number maps to.
        /// </summary>
        public const string DEVICE_TYPE_NAME_PRINTER = "Printer";
        public const string DEVICE_TYPE_NAME_HUB = "Hub";
        public const string DEVICE_TYPE_NAME_TRACKING_POINT = "TrackingPoint";
        public const string DEVICE_TYPE_NAME_UNKNOWN = "Unknown";
        public const string DEVICE_TYPE_NAME_BASIC_PRINTER = "BasicPrinter";
        public const string DEVICE_TYPE_NAME_VERIFY = "Verify";
        public const string DEVICE_TYPE_NAME_PRINT_MANAGER = "PrintManager";
        public const string DEVICE_TYPE_NAME_GROSSING_WORKSTATION = "GrossingWorkstation";
        public const string DEVICE_TYPE_NAME_VERIFY_GROSSING = "VerifyGrossing";
        public const string DEVICE_NO_NAME = "Unknown";
        public const string DEVICE_NO_ID = "Unknown";
        public const string ITEM_DEVICE_ROOT = "deviceRoot";
        public const string ITEM_DEVICE = "device";
        /// <summary>
        /// Seconds since the last resetSendKeepAlive after which sendKeepAliveExpired turns true,
        /// at which point manageConnection queues a heartbeat.
        /// </summary>
        public const int TIMEOUT_SEND_KEEP_ALIVE_SECONDS = 5;
        /// <summary>
        /// Used in three ways: as the sleep in milliseconds at the top of each manageConnection
        /// pass, as the sleep between polls in closeAll, and as the number of unanswered passes
        /// WAIT_RX_KEEP_ALIVE_ACK tolerates.
        /// </summary>
        public const int LOOP_TIMEOUT = 25;

        /// <summary>
        /// Counted in manageConnection passes, not milliseconds: FIXED_MODE_PING_WAIT logs a
        /// timeout when its counter reaches this value, which at 25 ms of sleep per pass is at
        /// least 50 seconds.
        /// </summary>
        public const int TIMEOUT_COM_PORT_PING = 2000;

        private static object lockDeviceFile = new object();

        /// <summary>
        /// Static list whose Count is used to number new COM devices in the string constructor and
        /// to answer getCount; lookups by name or id go through piDevices instead.
        /// </summary>
        public static List<piDevice> devices = new List<piDevice>();

        private static object lockFile = new object();

        public static object lockDevices = new object();

        /// <summary>
        /// Set by start to the device started most recently.
        /// </summary>
        public static piDevice currentDevice = null;

        
        /// <summary>
        /// Stored as an int in _deviceTypeID; numbering starts at 1, so UNKNOWN is 4 and
        /// VERIFY_GROSSING is 9.
        /// </summary>
        public enum DEVICE_TYPE
        
        {
            PRINTER = 1,
            HUB,
            TRACKING_POINT,
            UNKNOWN,
            BASIC_PRINTER,
            VERIFY,
            PRINT_MANAGER,
            GROSSING_WORKSTATION,
            VERIFY_GROSSING
        }

        public enum ADD_RESULT
        {
            OK = 1,
            NO,
            ERROR,
            PENDING,
            NONE
        }

        /// <summary>
        /// Held as an int in mode and read once per pass by manageConnection. The field starts at
        /// 0, which matches no member, so no case in the switch runs until send or the end-of-pass
        /// checks assign a mode.
        /// </summary>
        public enum MODE
        {
            IDLE = 1,
            RUNNING,
            TX_KEEP_ALIVE,
            WAIT_RX_KEEP_ALIVE_ACK,
            CLOSE,
            DISCONNECTING,
            ERROR,
            EXIT,
            PINGING,
            FIXED_MODE_START_PING,
            FIXED_MODE_PING_WAIT,
            FIXED_MODE_PING,
            WAIT_FOR_SEND_DEVICE_READY,
            IDLE_NORMAL,
            IDLE_WAIT,
            PRE_RUNNING
        }

        /// <summary>
        /// Steps of the setup that manageConnection runs while in PRE_RUNNING, one step per pass
        /// from START to DONE; a TEST_DEVICE message can also overwrite preRunMode with any number
        /// from 0 to 65535.
        /// </summary>
        public enum PRE_RUN_MODE
        {
            START = 1,
            ORDER_XMLS,
            CHECK_RECEIVED_ORDERED_XMLS,
            SEND_SCREEN_UPDATE_DATA,
            DONE
        }

        public enum TEST_SUB_MODE
        {
            IDLE = 1,
            CLEAR,
            GET_COUNT,
            GET_COUNT_PAUSE,
            GET_COUNT_RESULT
        }

        /// <summary>
        /// Held as an int in testMode. manageTests moves START to DATA_TO_CACHE to
        /// WAIT_DATA_ON_PRINTER, and both DONE and ERROR lead back to START.
        /// </summary>
        public enum TEST_MODE
        {
            START = 1,
            QUE_CLEAR,
            DATA_TO_CACHE,
            WAIT_DATA_ON_PRINTER,
            DONE,
            ERROR,
        }

        /// <summary>
        /// Sub-states of the queue-clear count that manageTests walks inside QUE_CLEAR, kept as an
        /// int in testModeGetCount.
        /// </summary>
        public enum TEST_MODE_GET_COUNT
        {
            START = 1,
            PAUSE, 
            WAIT,
            DONE
        }

        public enum TEST_ID
        {
            NONE = 1,
            FILE_21_QUABEDOR
        }
        public pidbLite pidb;

        private System.DateTime sendKeepAliveTimer;

        private object lockSendKeepAliveTimer = new object();

        /// <summary>
        /// Restarts the send timer; called when a heartbeat is queued and again when its answer is
        /// consumed, so the next heartbeat is due five seconds after the last exchange.
        /// </summary>
        public void resetSendKeepAlive()
        {
            lock (lockSendKeepAliveTimer)
            {
                sendKeepAliveTimer = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Compares the time since the last reset with TIMEOUT_SEND_KEEP_ALIVE_SECONDS. For
        /// example, a reset at time t gives false at t + 4.9 s and true from t + 5 s on.
        /// </summary>
        public bool sendKeepAliveExpired
        {
            get
            {
                bool ret = false;

                lock (lockSendKeepAliveTimer)
                {
                    ret = ((System.DateTime.Now - sendKeepAliveTimer).TotalSeconds >= TIMEOUT_SEND_KEEP_ALIVE_SECONDS);
                }

                return ret;
            }
        }

        private delegate void resetSendKeepAliveCallBack();

        /// <summary>
        /// manageConnection only ever clears this flag. WAIT_RX_KEEP_ALIVE_ACK treats true as the
        /// answer to the last heartbeat and consumes it; IDLE_WAIT treats false together with an
        /// expired send timer as a reason to close.
        /// </summary>
        private bool _receivedKeepAlive;

        private Object lockReceivedKeepAlive = new object();

        public bool receivedKeepAlive
        {
            get
            {
                bool ret;

                lock (lockReceivedKeepAlive)
                {
                    ret = _receivedKeepAlive;
                }

                return ret;
            }

            set
            {
                lock (lockReceivedKeepAlive)
                {
                    _receivedKeepAlive = value;
                }
            }
        }

        public const string CAT_CONNECTION = "Connection";
        public const string CAT_DEVICE = "Device";
        public const string CAT_ARCHIVE = "Archive";
        public const string CAT_DEVICE_INFO = "Device Info";

       

        /// <summary>
        /// Per-device collections; templates is the one wrapped by getTemplatesCount,
        /// templatesContains and templatesClear.
        /// </summary>
        public piItemCollection items;

        public piObjectTypeCollection objectTypes;

        public piUserCollection users;

        public piProcessCollection processes;

        public piStatusCollection statuss;

        public piOriginCollection origins;

        public piTemplateCollection templates;

        public piCorrectiveActionCollection correctiveActions;

        public piNoteCollection notes;

        public piTranslatorCollection translators;

        private Object lockNoImageUpdate = new object();
        /// <summary>
        /// Updated only from a HEARTBEAT message whose content holds the no-image-update item; it
        /// stays unchanged when that item is absent or its text does not parse.
        /// </summary>
        private bool _noImageUpdate;

        [Browsable(false)]
        public bool noImageUpdate
        {
            get
            {
                bool ret;
                lock (lockNoImageUpdate)
                {
                    ret = _noImageUpdate;
                }

                return ret;
            }
            set
            {
                lock (lockNoImageUpdate)
                {
                    _noImageUpdate = value;
                }
            }
        }

        /// <summary>
        /// Set true when a CLOSE_CONNECTION message passes through handleIncomingMessage, and also
        /// when the keep-alive answer times out in manageConnection.
        /// </summary>
        private bool _closeConnectionSent;

        private Object lockCloseConnectionSent = new object();

        [Browsable(false)]
        public bool closeConnectionSent
        {
            get
            {
                bool ret;

                lock (lockCloseConnectionSent)
                {
                    ret = _closeConnectionSent;
                }

                return ret;
            }

            set
            {
                lock (lockCloseConnectionSent)
                {
                    _closeConnectionSent = value;
                }
            }
        }

        private bool _deviceReady;

        private Object lockDeviceReady = new object();

        [Browsable(false)]
        public bool deviceReady
        {
            get
            {
                bool ret = false;

                lock (lockDeviceReady)
                {
                    ret = _deviceReady;
                }

                return ret;
            }

            set
            {
                lock (lockDeviceReady)
                {
                    _deviceReady = value;
                }

            }
        }

        /// <summary>
        /// Values written to holdOffData by hold-off ACKs. holdOffData starts at 0, which is
        /// neither value, until the first such ACK arrives.
        /// </summary>
        public const int HOLD_OFF_ENABLED = 1;
        public const int HOLD_OFF_DISABLED = 2;
        private int _holdOffData;
        private object lockHoldOffData = new object();
        [Browsable(false)]
        public int holdOffData
        {
            get
            {
                int ret = 0;

                lock (lockHoldOffData)
                {
                    ret = _holdOffData;
                }

                return ret;
            }

            set
            {
                lock (lockHoldOffData)
                {
                    _holdOffData = value;
                }
            }
        }

        /// <summary>
        /// Queues a DEVICE_READY message with empty content; like every send, this also switches
        /// mode to RUNNING.
        /// </summary>
        public void sendDeviceReady()
        {
            send(new piComMessage(piComMessage.MessageType.DEVICE_READY, string.Empty));
        }

        private object lockTemplates = new object();

        private Object lockAcceptReceived = new object();

        private string objectFileName;

        private string objectID;

        /// <summary>
        /// Raised by an ACCEPT or REJECT ACK. acceptResult is written before this flag, so a reader
        /// who sees the flag also finds the matching result.
        /// </summary>
        private bool _acceptReceived;

        private bool acceptReceived
        {
            get
            {
                bool ret;

                lock (lockAcceptReceived)
                {
                    ret = _acceptReceived;
                }

                return ret;
            }

            set
            {
                lock (lockAcceptReceived)
                {
                    _acceptReceived = value;
                }
            }
        }

        /// <summary>
        /// Shares lockAcceptReceived with acceptReceived, but each property takes the lock on its
        /// own, so reading both is two separate steps.
        /// </summary>
        private int _acceptResult;

        [Browsable(false)]
        public int acceptResult
        {
            get
            {
                int ret;

                lock (lockAcceptReceived)
                {
                    ret = _acceptResult;
                }

                return ret;
            }

            set
            {
                lock (lockAcceptReceived)
                {
                    _acceptResult = value;
                }
            }
        }

        // info
        private string _macAddress;

        [ReadOnly(true)]
        [DisplayName("MAC Address"), Category(CAT_DEVICE_INFO)]
        public string macAddress
        {
            get
            {
                string ret;

                lock (lockMacAddress)
                {
                    ret = _macAddress;
                }

                return ret;
            }

            set
            {
                lock (lockMacAddress)
                {
                    _macAddress = value;
                }
            }
        }


        private string _ipAddress;

        [ReadOnly(true)]
        [DisplayName("IP Address"), Category(CAT_DEVICE_INFO)]
        public string IPAddress
        {
            get
            {
                string ret;

                lock (lockIPAddress)
                {
                    ret = _ipAddress;
                }

                return ret;
            }

            set
            {
                lock (lockIPAddress)
                {
                    _ipAddress = value;
                }
            }
        }

        // hopper info
        public const string ITEM_HOPPER_TOKEN = "hopperToken";
        private string _hopperToken;

        [DisplayName("Token"), Category("Hopper")]
        public string hopperToken
        {
            get
            {
                string ret;

                lock (lockHopperToken)
                {
                    ret = _hopperToken;
                }

                return ret;
            }

            set
            {
                lock (lockHopperToken)
                {
                    _hopperToken = value;
                }
            }
        }

        // connection info
        // static info about the device.  set upon initialization of device record only.
        // can't be changed by user.

        // available connection types
        public const string ITEM_CONNECTION_TYPE = "connectionType";
        private piConnection _connectionType;

        [DisplayName("Type"), Category("Connection"),
            Editor(typeof(connectionTypeEditor), typeof(UITypeEditor)), Browsable(true)]
        public virtual piConnection connectionType
        {
            get
            {
                piConnection ret;

                lock (lockConnectionType)
                {
                    ret = _connectionType;
                }

                return ret;
            }

            set
            {
                lock (lockConnectionType)
                {
                        _connectionType = value;
                }
            }
        }

        private Object lockName = new object();

        [ReadOnly(true), Browsable(true), DisplayName("Name"), Category("Device Info")]
        public override string Name
        {
            get
            {
                string ret;

                lock (lockName)
                {
                    ret = _name;
                }

                return ret;
            }

            set
            {
                lock (lockName)
                {
                    _name = value;
                }
            }
        }

        private string _errorString;

        [Category("Device Info"), DisplayName("Error"), ReadOnly(true)]
        public string errorString
        {
            get
            {
                string ret;

                lock (lockErrorString)
                {
                    ret = _errorString;
                }

                return ret;
            }

            set
            {
                lock (lockErrorString)
                {
                    _errorString = value;
                }
            }
        }

        

        /// <summary>
        /// FromXML fills this from the identity element, so after loading, id, name and identity
        /// all hold the same string.
        /// </summary>
        private string _id;

        [ReadOnly(true), DisplayName("ID"), Category("Device Info")]
        public string id
        {
            get
            {
                string ret;

                lock (lockID)
                {
                    ret = _id;
                }

                return ret;
            }

            set
            {
                lock (lockID)
                {
                    _id = value;
                }
            }
        }

        private Object lockMode = new object();

        private int _mode;

        /// <summary>
        /// Written both by manageConnection and by send on any caller's thread. Each write is
        /// atomic under the lock, and the latest write decides what the next pass of the loop does.
        /// </summary>
        [Browsable(false)]
        public int mode
        { 
            get
            {
                int ret;

                lock (lockMode)
                {
                    ret = _mode;
                }

                return ret;
            }

            set
            {
                lock (lockMode)
                {
                    _mode = value;
                }
            }
        }

        // we won't send a device_ready until the device is running fully (past startup state)
        // the idea being that 22xx tried to connects to fast, and the startup state
        // deletes the device_ready command making the 22xx wait that may not come
        public int preRunMode;

        // hold xml that have been numbered
        public List<piXMLOrder> orderedXMLs;

        /// <summary>
        /// Background thread running manageConnection; isRunning inspects it, and start creates a
        /// new one only when it is not alive.
        /// </summary>
        private Thread threadManageSocket;

        private bool _connected;

        [ReadOnly(true), DisplayName("Connected"), Category("Device Info")]
        public bool connected
        {
            get
            {
                bool ret;

                lock (lockConnected)
                {
                    ret = _connected;
                }

                return ret;
            }

            set
            {
                lock (lockConnected)
                {
                    _connected = value;
                }
            }
        }

        // data info
        public const string ITEM_DATA_SOURCE = "dataSource";
        private piDataSource _dataSource;

        [DisplayName("Source"), Category("Data"),
            Editor(typeof(dataSourceTypeEditor), typeof(UITypeEditor))]
        public piDataSource dataSource
        { 
            get
            {
                piDataSource ret;

                lock (lockDataSource)
                {
                    ret = _dataSource;
                }

                return ret;
            }

            set
            {
                lock (lockDataSource)
                {
                    _dataSource = value;
                }
            }
        }

        /// <summary>
        /// Stores the process as a number; the process property converts to and from its name
        /// through piProcess on every access, under lockProcessID.
        /// </summary>
        private int _processID;

        [Category("Device Info"), DisplayName("Process"), ReadOnly(true)]
        public string process
        {
            get
            {
                string ret;

                lock (lockProcessID)
                {
                    ret = piProcess.nameFromID(_processID);
                }

                return ret;
            }

            set
            {
                lock (lockProcessID)
                {
                    _processID = piProcess.idFromName(value);
                }
            }
        }

        /// <summary>
        /// Maps a DEVICE_TYPE number to its name; for example, 6 gives "Verify". Zero, or any
        /// number outside 1 to 9, falls to the default and gives "Unknown".
        /// </summary>
        public static string deviceNameFromID(int id)
        {
            string ret;

            switch (id)
            {
                case ((int)DEVICE_TYPE.PRINTER):
                    ret = DEVICE_TYPE_NAME_PRINTER;
                    break;
                case ((int)DEVICE_TYPE.HUB):
                    ret = DEVICE_TYPE_NAME_HUB;
                    break;
                case ((int)DEVICE_TYPE.TRACKING_POINT):
                    ret = DEVICE_TYPE_NAME_TRACKING_POINT;
                    break;
                case ((int)DEVICE_TYPE.UNKNOWN):
                    ret = DEVICE_TYPE_NAME_UNKNOWN;
                    break;
                case ((int)DEVICE_TYPE.BASIC_PRINTER):
                    ret = DEVICE_TYPE_NAME_BASIC_PRINTER;
                    break;
                case ((int)DEVICE_TYPE.VERIFY):
                    ret = DEVICE_TYPE_NAME_VERIFY;
                    break;
                case ((int)DEVICE_TYPE.PRINT_MANAGER):
                    ret = DEVICE_TYPE_NAME_PRINT_MANAGER;
                    break;
                case((int)DEVICE_TYPE.GROSSING_WORKSTATION):
                    ret = DEVICE_TYPE_NAME_GROSSING_WORKSTATION;
                    break;
                case ((int)DEVICE_TYPE.VERIFY_GROSSING):
                    ret = DEVICE_TYPE_NAME_VERIFY_GROSSING;
                    break;
                default:
                    ret = DEVICE_TYPE_NAME_UNKNOWN;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Inverse of deviceNameFromID. The match is exact and case-sensitive, so "printer" or null
        /// falls to the default and gives 4, the UNKNOWN number.
        /// </summary>
        public static int deviceIDFromName(string name)
        {
            int ret;

            switch (name)
            {
                case (DEVICE_TYPE_NAME_PRINTER):
                    ret = (int)DEVICE_TYPE.PRINTER;
                    break;
                case (DEVICE_TYPE_NAME_HUB):
                    ret = (int)DEVICE_TYPE.HUB;
                    break;
                case (DEVICE_TYPE_NAME_TRACKING_POINT):
                    ret = (int)DEVICE_TYPE.TRACKING_POINT;
                    break;
                case (DEVICE_TYPE_NAME_UNKNOWN):
                    ret = (int)DEVICE_TYPE.UNKNOWN;
                    break;
                case (DEVICE_TYPE_NAME_BASIC_PRINTER):
                    ret = (int)DEVICE_TYPE.BASIC_PRINTER;
                    break;
                case (DEVICE_TYPE_NAME_VERIFY):
                    ret = (int)DEVICE_TYPE.VERIFY;
                    break;
                case (DEVICE_TYPE_NAME_PRINT_MANAGER):
                    ret = (int)DEVICE_TYPE.PRINT_MANAGER;
                    break;
                case (DEVICE_TYPE_NAME_GROSSING_WORKSTATION):
                    ret = (int)DEVICE_TYPE.GROSSING_WORKSTATION;
                    break;
                case (DEVICE_TYPE_NAME_VERIFY_GROSSING):
                    ret = (int)DEVICE_TYPE.VERIFY_GROSSING;
                    break;
                default:
                    ret = (int)DEVICE_TYPE.UNKNOWN;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Text view of _deviceTypeID. Assigning a name that deviceIDFromName does not know stores
        /// 4, so reading it back yields "Unknown".
        /// </summary>
        [DisplayName("DeviceType"), ReadOnly(true), Category("Device Info")]
        public string deviceType
        {
            get
            {
                return deviceNameFromID(_deviceTypeID);
            }

            set
            {
                _deviceTypeID = deviceIDFromName(value);
            }
        }

        //device
        public const string ITEM_DEFAULT_TEMPLATE_NAME = "Default Template";
        public const string ITEM_DEFAULT_TEMPLATE_ID = "defaultTemplateID";
        public int _deviceTypeID;
        public int _defaultTemplateID;

        /// <summary>
        /// Resolved by id through piTemplate on every read. The setter reads value.id, so assigning
        /// null throws instead of clearing the template.
        /// </summary>
        [Category("Device"), DisplayName("Default Template"),
            Editor(typeof(defaultTemplateTypeEditor), typeof(UITypeEditor))]
        public piTemplate defaultTemplate
        {
            get { return piTemplate.fromID(_defaultTemplateID); }
            set { _defaultTemplateID = value.id; }
        }

        public const string ITEM_ENABLED = "Enabled";

        private bool _enabled;

        private object lockEnabled = new object();

        [DisplayName("Enabled"), Category("Device")]
        public bool enabled
        {
            get
            {
                bool ret;

                lock (lockEnabled)
                {
                    ret = _enabled;
                }

                return ret;
            }

            set
            {
                lock (lockEnabled)
                {
                    _enabled = value;
                }
            }
        }

        //archive

        public const string ITEM_ARCHIVE_ENABLED = "archive";
        public piArchive _archive;

        [Category("Device"), DisplayName("Archive"),
            Editor(typeof(archiveTypeEditor), typeof(UITypeEditor))]
        public piArchive archive
        {
            get
            {
                return _archive;
            }

            set
            {
                _archive = value;
            }
        }

        /// <summary>
        /// Public wrapper over send, so outside callers queue messages the same way, and the mode
        /// also becomes RUNNING.
        /// </summary>
        public void sendMessage(piComMessage pcm)
        {
            send(pcm);
        }

        private Object lockOutPcm = new object();

        /// <summary>
        /// Holds the head seen by the end-of-pass check in manageConnection; it is only tested for
        /// null there and is not removed from the queue.
        /// </summary>
        private piComMessage outPcm;

        // called by thread managing comm socket
        public piComMessage getMessageFromQ()
        {
            // Returns the head of messageQ without removing it, or null when the queue is empty.
            // The same message keeps coming back on every call until removeMessageFromQ takes it
            // out.
            piComMessage ret = null;

            lock (lockMessageQ)
            {
                if (messageQ.Count > 0)
                {
                    // get the first message in the queue
                    ret = messageQ[0];
                }
            }

            return ret;
        }

        // called by thread managing comm socket
        public void removeMessageFromQ(piComMessage pcm)
        {
            // Removes only the first entry that compares equal to pcm with ==; a message not in
            // the queue, or an empty queue, leaves the list unchanged.
            lock (lockMessageQ)
            {
                if (messageQ.Count > 0)
                {
                    int index = messageQ.FindIndex(match => match == pcm);

                    if (index >= 0)
                        messageQ.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Sets the process number directly, skipping both the name lookup and the lockProcessID
        /// that the process setter takes.
        /// </summary>
        public void setProcessID(int id)
        {
            _processID = id;
        }

        /// <summary>
        /// Stores the raw number unchecked, so an id outside 1 to 9 is kept as it is and only reads
        /// as "Unknown" through deviceType.
        /// </summary>
        public void setDeviceTypeID(int id)
        {
            _deviceTypeID = id;
        }

        public int getTemplatesCount()
        {
            return templates.Count;
        }

        public bool templatesContains(piTemplate tp)
        {
            return templates.Contains(tp);
        }

        public void templatesClear()
        {
            templates.Clear();
        }

        /// <summary>
        /// These static lookups delegate to the piDevices singleton, while getCount counts the
        /// static devices list instead.
        /// </summary>
        public static string nameFromID(string id)
        {
            return piDevices.instance().nameFromID(id);
        }

        public static int getCount()
        {
            return devices.Count;
        }

        public static string idFromName(string name)
        {
            return piDevices.instance().idFromName(name).id;
        }

        public static piDevice fromName(string name)
        {
            return piDevices.instance().fromName(name);
        }

        public static piDevice fromID(string id)
        {
            return piDevices.instance().fromID(id);
        }

        /// <summary>
        /// Default state: a time-stamped name, the UNKNOWN type, a COM port connection, no default
        /// template, no archive, and an empty ordered-XML list.
        /// </summary>
        public piDevice() : base()
        {
            // gets "Unknown" from resource
            _name = identity = ITEM_NAME_PREFIX_UNKNOWN + DateTime.Now.ToString();

            // gets "Unknown" from resource
            _deviceTypeID = (int)piDevice.DEVICE_TYPE.UNKNOWN;
            _connectionType = piConnection.COM_PORT;

            _defaultTemplateID = piTemplate.NO_TEMPLATE.id;

            _archive = piArchive.NO_ARCHIVE;

            // Starting the timer now keeps sendKeepAliveExpired false for the device's first five
            // seconds.
            sendKeepAliveTimer = System.DateTime.Now;

            orderedXMLs = new List<piXMLOrder>();
        }

        /// <summary>
        /// The parameter hides the _connectionType field, so the switch compares the given string
        /// and not the field. A COM port string presets COM1 at 9600 baud; any other string sets
        /// connectionType to NONE.
        /// </summary>
        public piDevice(string _connectionType) : this()
        {
            defaultTemplate = piTemplate.NO_TEMPLATE;

            // The name ends in the static list size plus one; for example, with two devices listed
            // the suffix is "3".
            _name = identity = ITEM_NAME_PREFIX_COM + (devices.Count + 1).ToString();
            _deviceTypeID = (int)piDevice.DEVICE_TYPE.UNKNOWN;

            switch (_connectionType)
            {
                case (piConnection.COM_PORT):

                    connectionType = piConnection.fromName(_connectionType);
                    comPort = piConstants.COM1;
                    baudRate = piConstants.BAUD_9600;

                    break;

                default:

                    connectionType = piConnection.NONE;

                    break;
            }
            
        }

        /// <summary>
        /// Resets the send timer so that no heartbeat is due at once. For a COM port, it registers
        /// a client with piSocketManager unless quit is already set or a client for this port
        /// exists. It then launches manageConnection unless that thread is alive.
        /// </summary>
        public void start()
        {
            string s;

            sendKeepAliveTimer = System.DateTime.Now;
            logText(true, errorString, false);

            logText(true, "connectionType: " + connectionType.ToString(), false);
            
            switch (connectionType)
            {

                case (piConnection.COM_PORT):

                    if (!quit)
                    {
                        if (!piSocketManager.instance().comPortClientExists(comPort))
                        {
                            piSocketManager.instance().AddcomPortClient(this);
                        }
                    }
                    else
                    {
                        mode = (int)MODE.IDLE;
                        // The concatenation always yields "Close button Clicked: False", since
                        // bool converts to "False".
                        errorString = s = "Close button Clicked: " + false;
                        logText(true, s, false);
                    }
                    break ;
            }

            // start the thread for this device if it does not
            // already exist outthere.

            if (!isRunning)
            {
                // Only one management thread runs per device; calling start again while the loop
                // is alive leaves the existing thread in place.
                threadManageSocket = new Thread(manageConnection);

                // A background thread does not keep the process alive, and isRunning counts only
                // background threads.
                threadManageSocket.IsBackground = true;

                threadManageSocket.Start();
            }
            // Need to update this device while all its UI is created 
            // and device is valid in device list
            currentDevice = this;
        }

        /// <summary>
        /// True while the thread exists, is alive and is a background thread. manageConnection
        /// returning from EXIT, or after a caught exception, makes it false.
        /// </summary>
        [Browsable(false)]
        public bool isRunning
        {
            get
            {
                return (threadManageSocket != null) &&
                        (threadManageSocket.IsAlive == true) &&
                        (threadManageSocket.IsBackground == true);
            }
        }

        /// <summary>
        /// Sets quit and CLOSE on every device listed by piDevices, then polls every 25 ms. It
        /// returns only once none of those devices reports isRunning.
        /// </summary>
        public static void closeAll()
        {
            // stop all devices

            for (int i = 0; i < piDevices.instance().Count; i++)
            {
                piDevice pd = piDevices.instance().getDeviceByIndex(i);

                pd.close();
                pd.mode = (int)MODE.CLOSE;
            }

            // wait for exit
            bool done;

            do
            {
                done = true;

                for (int i = 0; i < piDevices.instance().Count; i++)
                {
                    piDevice pd = piDevices.instance().getDeviceByIndex(i);

                    if (pd.isRunning)
                    {
                        done = false;
                        break;
                    }
                }

                // The sleep also runs on the pass that finds every thread stopped, so the call
                // always takes at least 25 ms.
                Thread.Sleep(LOOP_TIMEOUT);

            } while (!done);
        }

        /// <summary>
        /// Only raises quit. manageConnection notices it on a later pass, moves to CLOSE and ends
        /// through EXIT, which clears quit again.
        /// </summary>
        public void close()
        {
            quit = true;
        }

        /// <summary>
        /// Produces "type: " followed by the connection name and "; ". For a COM port it adds
        /// "port: " with comPort, then "; rate: " with baudRate.
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;

            ret += "type: " + connectionType.Name + "; ";

            switch (connectionType)
            {
                case piConnection.COM_PORT:

                    ret += "port: " + comPort + "; ";
                    ret += "rate: " + baudRate;

                    break;

            }

            return ret;
        }

        private object lockMessageQ = new object();

        private List<piComMessage> messageQ = new List<piComMessage>();

        /// <summary>
        /// Appends to the tail of the same list that manageConnection reads from the head, so
        /// messages are taken in the order they were queued. Setting RUNNING here replaces whatever
        /// mode was current.
        /// </summary>
        private void send(piComMessage pcm)
        {
            lock (lockMessageQ)
            {
                messageQ.Add(pcm);
            }

            mode = (int)MODE.RUNNING;
        }

        /// <summary>
        /// Prints the cached bitmap when one is set; otherwise it cancels the print job through
        /// e.Cancel.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (_bmp != null)
                pd_PrintPage_bmp(sender, e);
            else
                e.Cancel = true;
        }

        /// <summary>
        /// Dispatches one queued message by its type; types without a case are ignored. Every
        /// message in messageQ passes through here, including those queued by send, so a
        /// CLOSE_CONNECTION queued in the CLOSE state also sets closeConnectionSent when it reaches
        /// the head.
        /// </summary>
        public void handleIncomingMessage(piComMessage pcm)
        {
            switch (pcm.pcType)
            {
                // Passes piDeviceDatabase a new CLOSE_CONNECTION message for this device instead
                // of the received message, and writes nothing to the event logs.
                case piComMessage.MessageType.NEW_DEVICE:

                    // don't load these messages into filter logs

                    piDeviceDatabase.receiveNew(this, new piComMessage(piComMessage.MessageType.CLOSE_CONNECTION, string.Empty));

                    break;

                    // this msg is from the printer

                case piComMessage.MessageType.ACK:
                    // further processing

                    switch (pcm.content.Trim())
                    {
                        // The content is trimmed first, so surrounding whitespace or line ends do
                        // not prevent a match; only ACCEPT and REJECT answers are written to the
                        // event logs.
                        case (piComMessage.ACCEPT):
                            acceptResult = piComMessage.ACCEPTED;
                            acceptReceived = true;

                            bralaVoEventLogs.instance().receiveFromDevice(this, pcm);

                            break;

                        case (piComMessage.REJECT):
                            acceptResult = piComMessage.REJECTED;
                            acceptReceived = true;

                            bralaVoEventLogs.instance().receiveFromDevice(this, pcm);
                            break;

                        // Hold-off answers only set holdOffData; they leave acceptReceived and
                        // acceptResult untouched.
                        case (piComMessage.HOLD_OFF_DATA_ENABLED):
                            holdOffData = HOLD_OFF_ENABLED;
                            break;

                        case (piComMessage.HOLD_OFF_DATA_DISABLED):
                            holdOffData = HOLD_OFF_DISABLED;
                            break;

                        default:
                            break;
                    }

                    break;

                case piComMessage.MessageType.HEARTBEAT:
                    // get no image requests
                    if (pcm.content.Contains(ITEM_NO_IMAGE_UPDATE))
                    {
                        XmlDocument xd;
                        XmlNode xn;

                        xd = new XmlDocument();
                        // With no resolver set, LoadXml does not fetch external DTDs or entities
                        // that the content refers to.
                        xd.XmlResolver = null;

                        try
                        {
                            xd.LoadXml(pcm.content);
                        }
                        catch (Exception e)
                        {
                            // Malformed XML ends this case without logging, leaving noImageUpdate
                            // as it was.
                            break;
                        }

                        xn = xd.DocumentElement;

                        // bool.TryParse accepts only "True" or "False", case-insensitive, with
                        // surrounding whitespace allowed; a missing item or any other text keeps
                        // the previous value.
                        bool noUpdate;
                        if (xn[ITEM_NO_IMAGE_UPDATE] != null && bool.TryParse(xn[ITEM_NO_IMAGE_UPDATE].InnerText, out noUpdate))
                            noImageUpdate = noUpdate;
                    }

                    break;

                case piComMessage.MessageType.CLOSE_CONNECTION:

                    closeConnectionSent = true;
                    break;

                case piComMessage.MessageType.SEND_XML_VIA_ORDER:

                    // A null result from fromXMLString drops the message without any log entry.
                    piXMLOrder pxo = piXMLOrder.fromXMLString(pcm.content);
                    if (pxo != null)
                    {
                        processOrderedXML(pxo);
                    }

                    break;

                case piComMessage.MessageType.TEST_DEVICE:

                    XmlDocument _xd;
                    XmlNode _xn;

                    _xd = new XmlDocument();
                    _xd.XmlResolver = null;

                    try
                    {
                        _xd.LoadXml(pcm.content);
                    }
                    catch (Exception e)
                    {
                        // Malformed XML is dropped here, and preRunMode keeps its current value.
                        break;
                    }

                    _xn = _xd.DocumentElement["ID"];

                    ushort testID = 0;

                    // Only IDs from 0 to 65535 change the pre-run state, of the device that
                    // received the message.
                    if (UInt16.TryParse(_xn.InnerText, out testID))
                    {
                        // A value that names no PRE_RUN_MODE member, such as 0 or 6, matches no
                        // case in PRE_RUNNING's switch, so the pre-run steps stop advancing until
                        // preRunMode changes again.
                        preRunMode = testID;
                    }
                    break;
                    
            }
        }
        /// <summary>
        /// Raised by close and closeAll; manageConnection clears it in EXIT, so start no longer
        /// turns the device away once the loop has ended that way.
        /// </summary>
        [Browsable(false)]
        public bool quit
        {
            get
            {
                bool ret;
                lock (lockQuit)
                {
                    ret = _quit;
                }

                return ret;
            }
            set
            {
                lock (lockQuit)
                {
                    _quit = value;
                }
            }
        }

        private void on_tcpClientCommand(IAsyncResult ar)
        {
            
        }

        /// <summary>
        /// Runs on the device's background thread until EXIT returns or an exception is caught.
        /// Each pass sleeps 25 ms, handles the queue head and acts on the mode read at the start of
        /// the pass. Unless it is quitting, exiting or waiting for a keep-alive answer, it then
        /// picks the next mode from the queue, the connection state and the send timer.
        /// </summary>
        public void manageConnection()
        {
            // Counts passes without a keep-alive answer; it is reset to zero whenever a heartbeat
            // is queued.
            int rxKeepAliveTimeOut = 0;

            // Counts passes spent in FIXED_MODE_PING_WAIT; it is reset whenever a ping request
            // goes out.
            int pingResponseTimeOut = 0;

            piComMessage pcm;

            try
            {
                while (true)
                {
                    // One look at the queue's head per pass; a close request (quit) goes on
                    // through CLOSE to EXIT, which returns.
                    do
                    {
                        // service the incoming message queue aND set the 
                        // device status

                        Thread.Sleep(LOOP_TIMEOUT);

                        pcm = getMessageFromQ();

                        if (pcm != null)
                        {
                            handleIncomingMessage(pcm);
                        }

                    } while (false);

                    // The mode is read before the quit check, so the switch acts on the old mode
                    // for this pass. Any mode a case writes then replaces CLOSE, and CLOSE is
                    // reached on a later pass once no case overwrites it.
                    MODE md = (MODE)mode;

                    // have we been asked to disconnect?

                    if (quit)
                        mode = (int)MODE.CLOSE;

                    switch (md)
                    {
                        case (MODE.IDLE_NORMAL):

                            // Setup runs first: until preRunMode reaches DONE the device goes to
                            // PRE_RUNNING. After that, a lost connection leads to CLOSE and a live
                            // one to EXIT, which ends the thread.
                            if (preRunMode != (int)PRE_RUN_MODE.DONE)
                            {
                                mode = (int)MODE.PRE_RUNNING;
                                break;
                            }

                            if (connected == false)
                            {
                                mode = (int)MODE.CLOSE;
                                logText(true, "Connected is false: Close Now", false);
                                break;
                            }

                            mode = (int)MODE.EXIT;

                            break;

                        case (MODE.PRE_RUNNING):

                            PRE_RUN_MODE pm = (PRE_RUN_MODE)preRunMode;

                            switch (pm)
                            {
                                // Each step moves preRunMode on by one per pass. From START,
                                // reaching EXIT therefore takes at least five passes spent in
                                // PRE_RUNNING.
                                case (PRE_RUN_MODE.START):

                                    preRunMode = (int)PRE_RUN_MODE.ORDER_XMLS;
                                    break;

                                case (PRE_RUN_MODE.ORDER_XMLS):

                                    sendOrderedXMLs();

                                    preRunMode = (int)PRE_RUN_MODE.CHECK_RECEIVED_ORDERED_XMLS;
                                    break;

                                    // has received all orderedXMLs

                                case (PRE_RUN_MODE.CHECK_RECEIVED_ORDERED_XMLS):

                                    bool bAllSet, bTimedOut;

                                    // The count and the timeout flag are read under one lock, so
                                    // they describe the same moment. This step repeats on each
                                    // pass until every ordered XML is set or getIncomingXMLTimeOut
                                    // reports true.
                                    lock (lockOrderedXMLs)
                                    {
                                        bAllSet = (orderedXMLSsetCount == orderedXMLs.Count);
                                        bTimedOut = getIncomingXMLTimeOut;
                                    }

                                    if (!bAllSet && !bTimedOut)
                                    {
                                        break;
                                    }

                                    // send the ScreenUpdate.ini files

                                    preRunMode = (int)PRE_RUN_MODE.SEND_SCREEN_UPDATE_DATA;
                                    break;

                                    // now that we have ordered all the outgoing xml to the 22xx,
                                    // send all the screen update info

                                case (PRE_RUN_MODE.SEND_SCREEN_UPDATE_DATA):

                                    sendScreenUpdateData();

                                    preRunMode = (int)PRE_RUN_MODE.DONE;
                                    break;

                                case (PRE_RUN_MODE.DONE):

                                    mode = (int)MODE.EXIT;

                                    break;
                            }

                            break;

                        case (MODE.CLOSE):

                            // The close request is queued before the wait. send also sets RUNNING
                            // here, and the EXIT written below replaces it.
                            send(new piComMessage(piComMessage.MessageType.CLOSE_CONNECTION, DEVICE_NO_ID));

                            bool ok = false;
                            DateTime start = DateTime.Now;

                            // Loops without sleeping until connected turns false or more than
                            // three seconds have passed since the message was queued.
                            do
                            {
                                if (connected == false)
                                {
                                    ok = true;
                                }

                                if ((DateTime.Now - start).TotalSeconds > 3)
                                {
                                    ok = true;
                                }

                            } while (!ok);
                            // EXIT takes effect on the next pass. If quit is still set, it only
                            // changes the stored mode, while the switch acts on the EXIT it read.
                            mode = (int)MODE.EXIT;

                            break;

                        case (MODE.ERROR):

                            mode = (int)MODE.IDLE;
                            break;

                        case (MODE.EXIT):
                            // because we were asked to close and we did
                            
                            quit = false;
                            // Clears quit before leaving, so a later start is not turned away. The
                            // return ends the thread, and isRunning becomes false.
                            return;

                        // Asks piSocketManager, on this device's behalf, to ping the device, and
                        // starts counting passes toward TIMEOUT_COM_PORT_PING.
                        case (MODE.FIXED_MODE_START_PING):

                            // send request to print server to verify that printer exists;

                            piSocketManager.instance().receiveFromDevice(this, new piComMessage(piComMessage.MessageType.PING_DEVICE, string.Empty));

                            pingResponseTimeOut = 0;
                            mode = (int)MODE.FIXED_MODE_PING_WAIT;

                            break;

                        case (MODE.FIXED_MODE_PING_WAIT):

                            // loop until we get the printer's response

                            pingResponseTimeOut++;

                            // The counter is compared with != rather than <, so the timeout is
                            // logged once, on exactly the 2000th waiting pass; later passes keep
                            // counting without logging.
                            if (pingResponseTimeOut != TIMEOUT_COM_PORT_PING)
                                break;

                            errorString = "Ping for printer: " + id + " name: ";

                            // The process name is appended only when it is not empty.
                            if (process != string.Empty)
                                errorString += process;

                            errorString += " timed out. next attempt to ping in 10 seconds.";

                            logText(true, errorString, false);
                            break;

                        case (MODE.FIXED_MODE_PING):

                            // all done pinging

                            break;

                        case (MODE.DISCONNECTING):

                            // Marks the device disconnected before telling piSocketManager, then
                            // drops to IDLE, which becomes IDLE_WAIT on the next pass.
                            connected = false;

                            piSocketManager.instance().receiveFromDevice(this, new piComMessage(piComMessage.MessageType.DEVICE_DISCONNECTED, DEVICE_NO_ID));

                            mode = (int)MODE.IDLE;

                            break;

                        case (MODE.IDLE):

                            mode = (int)MODE.IDLE_WAIT;

                            break;

                        case (MODE.IDLE_WAIT):

                            // this sleep only occurs when the device is IDLE.  This is to prevent
                            // and unnecessary strain on the CPU

                            if (receivedKeepAlive == false && sendKeepAliveExpired == true)
                            {
                                mode = (int)MODE.CLOSE;
                            }

                            Thread.Sleep(100);
                            break;

                        // No action here; the end-of-pass checks choose the next mode from the
                        // queue, the connection and the send timer.
                        case (MODE.RUNNING):

                            break;

                        case (MODE.TX_KEEP_ALIVE):

                            // Queues the heartbeat, restarts the send timer and zeroes the answer
                            // counter; the mode set afterwards replaces the RUNNING that send just
                            // wrote.
                            send(new piComMessage(piComMessage.MessageType.HEARTBEAT, DEVICE_NO_ID));

                            // reset tx timer
                            resetSendKeepAlive();

                            // start rx timer
                            rxKeepAliveTimeOut = 0;

                            mode = (int)MODE.WAIT_RX_KEEP_ALIVE_ACK;

                            break;

                        case (MODE.WAIT_RX_KEEP_ALIVE_ACK):

                            // Counts only passes with no answer. The flag is read twice, so an
                            // answer that arrives between the two reads is taken on this pass
                            // without being counted.
                            if (receivedKeepAlive == false)
                                rxKeepAliveTimeOut++;

                            // have we gotten the keep alive back?

                            if (receivedKeepAlive == true)
                            {
                                // Clearing the flag consumes this answer, so the next heartbeat
                                // has to wait for a fresh one.
                                receivedKeepAlive = false;

                                // start tx timer

                                resetSendKeepAlive();

                                mode = (int)MODE.RUNNING;
                            }
                            else
                            {
                                // With LOOP_TIMEOUT at 25, the 26th unanswered pass closes the
                                // connection, which at 25 ms of sleep per pass is at least 650 ms
                                // after the heartbeat.
                                if (rxKeepAliveTimeOut > LOOP_TIMEOUT)
                                {
                                    // yes

                                    logText(true, "WAIT_RX_KEEP_ALIVE_ACK - rxKeepAliveTimeOut", true);

                                    closeConnectionSent = true;

                                    mode = (int)MODE.CLOSE;
                                }

                            }

                            break;

                    }

                    // has user asked us to shutdown? then CLOSE comes next; an EXIT or a keep-alive
                    // wait set above is likewise handled on the next pass as it is

                    if (quit == true || mode == (int)MODE.EXIT || mode == (int)MODE.WAIT_RX_KEEP_ALIVE_ACK)
                    {
                        // Continuing here keeps the queue, connection and timer checks below from
                        // overwriting these modes with RUNNING, CLOSE or TX_KEEP_ALIVE before the
                        // next pass acts on them.
                        continue;
                    }

                    // is there info to be sent?

                    outPcm = getMessageFromQ();

                    // A queued message, even one already handled above and not yet removed, forces
                    // RUNNING and skips the keep-alive check on this pass.
                    if (outPcm != null)
                    {
                        // yes
                        mode = (int)MODE.RUNNING;
                    }
                    else
                    {

                        // no

                        // are we still open?

                        if (connected == false)
                        {
                            // we got closed

                            mode = (int)MODE.CLOSE;

                            logText(true, "Serial Port was closed, loop again", false);

                            // Continuing here keeps the keep-alive check below from replacing
                            // CLOSE with TX_KEEP_ALIVE.
                            continue;
                        }

                        // does it need to send a keep alive message?

                        if (sendKeepAliveExpired == true)
                        {
                            // yes
                            mode = (int)MODE.TX_KEEP_ALIVE;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception ends the loop after both lines are logged; the thread then stops,
                // isRunning turns false, and quit is not cleared on this path.
                logText(true, "Exception Thrown: " + exc.Message, false);
                logText(true, "; Which: " + exc.StackTrace, false);
            }
        }

        /// <summary>
        /// Reads every setting from child elements of pxn named by the piBaseObject ITEM_
        /// constants. A missing element throws when InnerText is read, and bad text makes
        /// Boolean.Parse or Int32.Parse throw, leaving the fields already read changed.
        /// </summary>
        public override void FromXML(System.Xml.XmlNode pxn)
        {
            _connectionType = new piConnection(pxn[piBaseObject.ITEM_TYPE].InnerText);

            // Name, identity and id all take the identity element's text.
            _name =
            _identity = pxn[piBaseObject.ITEM_IDENTITY].InnerText;

            _id = _identity;

            _description = pxn[piBaseObject.ITEM_DESCRIPTION].InnerText;

            // Boolean.Parse accepts only true or false in any letter case, with surrounding
            // whitespace; text such as "1" or "yes" throws a FormatException.
            _devicePrompt = Boolean.Parse(pxn[piBaseObject.ITEM_DEVICE_PROMPT].InnerText);

            macAddress = pxn[piBaseObject.ITEM_MAC_ADDRESS].InnerText;
            IPAddress = pxn[piBaseObject.ITEM_IP_ADDRESS].InnerText;

            hopperToken = pxn[piBaseObject.ITEM_HOPPER_TOKEN].InnerText;

            _encrypt = Boolean.Parse(pxn[piBaseObject.ITEM_ENCRYPT].InnerText);
            userName = pxn[piBaseObject.ITEM_USER_NAME].InnerText;
            password = pxn[piBaseObject.ITEM_PASSWORD].InnerText;
            IPPort = pxn[piBaseObject.ITEM_IP_PORT].InnerText;

            _phoneNum = pxn[piBaseObject.ITEM_PHONE_NUM].InnerText;
            _airNum = pxn[piBaseObject.ITEM_AIR_NUM].InnerText;

            comPort = pxn[piBaseObject.ITEM_COM_PORT].InnerText;
            // Int32.Parse throws on an empty string or on a value outside the int range, for
            // example "2147483648".
            baudRate = Int32.Parse(pxn[piBaseObject.ITEM_BAUD_RATE].InnerText);
            parity = pxn[piBaseObject.ITEM_PARITY].InnerText;
            dataBits = Int32.Parse(pxn[piBaseObject.ITEM_DATA_BITS].InnerText);
            stopBits = pxn[piBaseObject.ITEM_STOP_BITS].InnerText;
            handshake = pxn[piBaseObject.ITEM_HAND_SHAKE].InnerText;

            hubName = pxn[piBaseObject.ITEM_HUB_NAME].InnerText;
            hubPort = pxn[piBaseObject.ITEM_HUB_PORT].InnerText;

            _processID = Int32.Parse(pxn[piBaseObject.ITEM_PROCESS_ID].InnerText);

            _dataSource = new piDataSource(pxn[piBaseObject.ITEM_DATASOURCE]);

            _deviceTypeID = Int32.Parse(pxn[piBaseObject.ITEM_DEVICE_TYPE_ID].InnerText);

            _enabled = Boolean.Parse(pxn[piBaseObject.ITEM_ENABLED].InnerText);

            _defaultTemplateID = Int32.Parse(pxn[piBaseObject.ITEM_DEFAULT_TEMPLATE_ID].InnerText);

            _archive = new piArchive(Boolean.Parse(pxn[piBaseObject.ITEM_ARCHIVE_ENABLED].InnerText));

            // The translator is built from the number stored under the process-config element and
            // is assigned to the data source read just above.
            piTranslator tr = new piTranslator(Int32.Parse(pxn[piBaseObject.ITEM_PROCESS_CONFIG_NAME].InnerText));

            if (tr != null)
                dataSource.translator = tr;
            else
                dataSource.translator = piTranslator.NO_TRANSLATOR;
        }

        public const string ERROR_CACHE_NOT_FOUND = "Cache directory not found!";

        public const string ERROR_DEFAULT_TEMPLATE_NOT_SET = "Default Template not set";
        public const string ERROR_NO_TEMPLATES_FROM_DEVICE = "No templates from device";
        public const string ERROR_DEFAULT_TEMPLATE_NOT_FOUND = "Default Template not in device templates";
        public const string ERROR_NO_PROCESS_FROM_DEVICE = "No process from device";
        public const string ERROR_NO_PROCESSES_FROM_DEVICE = "No processes from device";
        public const string ERROR_PROCESS_NOT_FOUND = "Process not in device processes";
        public const string ERROR_DEFAULT_TEMPLATE_NO_TRANSLATOR = "Default Template has no Translator";

        private Image imgCassette;

        private Bitmap _bmp;

        private bool _quit;

        private Object lockQuit = new object();

        private Object lockTestMode = new object();

        private int _testMode;

        [Browsable(false)]
        public int testMode
        {
            get
            {
                int _ret;

                lock (lockTestMode)
                {
                    _ret = _testMode;
                }

                return _ret;
            }

            set
            {
                lock (lockTestMode)
                {
                    _testMode = value;
                }
            }
        }

        private string testModeError;

        private int testSubMode;

        private Object lockCountResult = new object();
        /// <summary>
        /// A ushort, so 0xffff, the value manageTests checks for, is also the largest value this
        /// field can hold.
        /// </summary>
        private ushort _countResult;

        [Browsable(false)]
        public ushort countResult
        {
            get
            {
                ushort ret;

                lock (lockCountResult)
                {
                    ret = _countResult;
                }

                return ret;
            }

            set
            {
                lock (lockCountResult)
                {
                    _countResult = value;
                }
            }
        }

        private Object lockCountResultFlag = new object();

        private bool _countResultFlag;

        private Object lockTestID = new object();

        private int _testID;

        public const int TEST_FILE_21_QUABEDOR_COUNT = 21;

        public const int QUE_COUNT_CONFIRM_COUNT = 1;
        private int queCountConfirmCount = 0;
        /// <summary>
        /// Pause in milliseconds for the PAUSE sub-state; zero or a negative value skips the sleep.
        /// </summary>
        public int GET_QUE_COUNT_PAUSE_MS = 0;

        private long getQueCountTicks = 0;

        public long totalSlidesSent;

        private int testModeGetCount = 0;

        [Browsable(false)]
        public bool countResultFlag
        {
            get
            {
                bool ret;
                lock (lockCountResultFlag)
                {
                    ret = _countResultFlag;
                }

                return ret;
            }
            set
            {
                lock (lockCountResultFlag)
                {
                    _countResultFlag = value;
                }
            }
        }

        [Browsable(false)]
        public int testID
        {
            get
            {
                int _ret = 0;

                lock (lockTestID)
                {
                    _ret = _testID;
                }

                return _ret;
            }

            set
            {
                lock (lockTestID)
                {
                    _testID = value;
                }
            }
        }

        /// <summary>
        /// Test loop that runs until quitTest is set. Each pass reads testMode, logs it when it
        /// changes, acts on it and sleeps one second. md_last_state records the state the loop came
        /// from, so that START can tell whether it follows a wait on the printer. The queue-clear
        /// sub-states release piSocketManager's testSemaphore when DONE is reached or a stop is
        /// seen.
        /// </summary>
        public void manageTests()
        {
            TEST_MODE_GET_COUNT mod_last_state = TEST_MODE_GET_COUNT.START;
            TEST_MODE_GET_COUNT mod = TEST_MODE_GET_COUNT.START;
            // mod_log and md_log hold the last state logged, so a log line is written only when
            // the state changes.
            TEST_MODE_GET_COUNT mod_log = TEST_MODE_GET_COUNT.START;
            TEST_MODE md = (TEST_MODE)testMode;
            TEST_MODE md_last_state = TEST_MODE.START;
            TEST_MODE md_log = TEST_MODE.START;
            TEST_SUB_MODE sm = (TEST_SUB_MODE)testSubMode;
            // Forcing START ignores any earlier testMode value, and since md_last_state is also
            // START, the first pass skips the slide-count wait.
            testMode = (int)TEST_MODE.START;
            Thread.Sleep(1000); //Give the Test class latched on this event time to do its thing
            while (!quitTest)   //objects can be used to restart or quit the testing.
            {
                md = (TEST_MODE)testMode;
                if (md != md_log)
                {
                    md_log = md;
                    piSocketManager.logText(false, "MANAGETESTS: " + md.ToString() + " SUBMODE: " + ((TEST_SUB_MODE)testSubMode).ToString(), true);
                }

                switch (md)
                {
                    case (TEST_MODE.START):
                        //Stop requested from form. Issues arise when test is run technically at the same time the Test Stop button is pressed
                        //Stream not exist issues
                        if (quitTest)
                        {
                            //Test gets stuck on TEST_MODE.START since hasn't been activated for defect arising after PI-130563
                            if (md_last_state == TEST_MODE.WAIT_DATA_ON_PRINTER)
                            {
                                // Releases testSemaphore for a stop that arrives right after a
                                // wait on the printer, then resets md_last_state so the release
                                // happens only once.
                                piSocketManager.instance().testSemaphore.Release();
                            } 
                            md_last_state = TEST_MODE.START;
                            break;
                        }

                        //To prevent oddities and issues, Clear/Sending/Getting count etc. have to be a single process, not already in progress
                        //in any way.  Test failure will result in force quit. By wait_data it should be done. We may need a single subMode.
                        if (md == TEST_MODE.START && md_last_state == TEST_MODE.WAIT_DATA_ON_PRINTER)
                        {
                            piFile24Test.instance().doTest = false;
                            Thread.Sleep(3000);     // PI-312.1: Give extra wait time between tests to be BS Certain the hopper cleared and printer was ready

                            // Sends up to 25 GET_SLIDE_COUNT requests one second apart, so about
                            // 25 seconds at most. It ends early once countResult reads 0xffff; for
                            // a device with hoppers the loop does not run at all.
                            for (int i = 0; i < 25 && !piSocketManager.instance().deviceHasHoppers(this); i++) //PI-17 - Don't bother actually checking for SOT's on non hoppered devices
                            {
                                piSocketManager.instance().populateMessageQ(this, new piComMessage(piComMessage.MessageType.GET_SLIDE_COUNT));
                                Thread.Sleep(1000);
                                if (countResult == 0xffff)
                                {
                                    break ;
                                }
                            }

                        }

                        // Every START that is not stopping moves on to DATA_TO_CACHE, and
                        // md_last_state is reset so the wait branch above does not repeat.
                        testMode = (int)TEST_MODE.DATA_TO_CACHE;
                        md_last_state = TEST_MODE.START; //to allow it to start fresh
                        break;

                    // None of the cases in this method assigns QUE_CLEAR, so this branch runs only
                    // when testMode is set to it from elsewhere. It walks the TEST_MODE_GET_COUNT
                    // states in an inner loop with no sleep of its own apart from the PAUSE state.
                    case(TEST_MODE.QUE_CLEAR):

                        mod_log = 0;
                        mod = (TEST_MODE_GET_COUNT)testModeGetCount;
                        mod_last_state = 0;
                        mod_log = 0;
                        sm = (TEST_SUB_MODE)testSubMode;

                        while (!quitTest && mod != TEST_MODE_GET_COUNT.DONE)
                        {
                            mod = (TEST_MODE_GET_COUNT)testModeGetCount;
                            if (mod != mod_log)
                            {
                                mod_log = mod;
                                //PI-130563 - If test stops we still will call populateMessageQ, in which case we never reset testSemaphore
                                if (quitTest)
                                {
                                    piSocketManager.instance().testSemaphore.Release();
                                    break;
                                }
                            }

                            switch (mod)
                            {
                                case TEST_MODE_GET_COUNT.START:
                                    if (quitTest)
                                    {
                                        //PI-130563 - If test stops we still will call populateMessageQ, in which case we never reset testSemaphore
                                        piSocketManager.instance().testSemaphore.Release();
                                        break;
                                    }

                                    piSocketManager.instance().populateMessageQ(this, new piComMessage(piComMessage.MessageType.GET_SLIDE_COUNT));
                                    testModeGetCount = (int)TEST_MODE_GET_COUNT.PAUSE;
                                    break;

                                case TEST_MODE_GET_COUNT.PAUSE:
                                    //PI-130563 - If test stops we still will call populateMessageQ, in which case we never reset testSemaphore
                                    if (quitTest)
                                    {
                                        piSocketManager.instance().testSemaphore.Release();
                                        break;
                                    }

                                    if (GET_QUE_COUNT_PAUSE_MS > 0)      // PI-312.3:Don't wait if SLIDEPAUSETIME(pause a count...) is zero
                                    {
                                        Thread.Sleep(GET_QUE_COUNT_PAUSE_MS);
                                    }
                                    testModeGetCount = (int)TEST_MODE_GET_COUNT.WAIT;
                                    break;

                                case TEST_MODE_GET_COUNT.WAIT:
                                    //PI-130563 - If test stops we still will call populateMessageQ, in which case we never reset testSemaphore
                                    if (quitTest)
                                    {
                                        piSocketManager.instance().testSemaphore.Release();
                                        break;
                                    }

                                    testModeGetCount = (int)TEST_MODE_GET_COUNT.DONE;
                                    break;

                                case TEST_MODE_GET_COUNT.DONE:

                                    // The semaphore is released before the count is judged, so
                                    // each completed count releases it once, whatever the outcome.
                                    piSocketManager.instance().testSemaphore.Release();

                                    //Special use case.  Only the rare case where a 3M see this 65535 a second time, it means our Q clear failed.
                                    if (countResult == 65535)
                                    {
                                        testMode = (int)TEST_MODE.ERROR;
                                        // ERROR leads back to START on the next outer pass; the
                                        // explanation is kept in testModeError.
                                        testModeError = testModeError = "Queue Clear Failed: System vs Printer count mismatch";
                                    }
                                    else
                                    {
                                        queCountConfirmCount = 0;
                                        piFile24Test.instance().doTest = false;
                                        testSubMode = (int)TEST_SUB_MODE.IDLE;
                                        testMode = (int)TEST_MODE.DATA_TO_CACHE;
                                    }
                                    break;
                            }
                        }

                        // Reset after the inner loop, so the next QUE_CLEAR starts again from
                        // START.
                        testModeGetCount = (int)TEST_MODE_GET_COUNT.START;
                        break;

                    case (TEST_MODE.DATA_TO_CACHE):
                        //May have been a late stop. Check for it.
                        if (quitTest)
                        {
                            testMode = (int)TEST_MODE.START;
                            md_last_state = TEST_MODE.DATA_TO_CACHE;
                            break;
                        }

                        // These three calls run in order on this thread before testMode moves on,
                        // so WAIT_DATA_ON_PRINTER only begins after processFiles returns.
                        clearCacheGetSample();
                        piSocketManager.instance().clearResults();
                        piSocketManager.instance().processFiles();

                        //Let's make sure the result hasn't already been set, until test is in appropriate state, effectively ignore it cannot handle the result
                        //yet
                        testMode = (int)TEST_MODE.WAIT_DATA_ON_PRINTER;

                        break;

                    case (TEST_MODE.WAIT_DATA_ON_PRINTER):
                        //May have been a late stop. Check for it.
                        if (quitTest)
                        {
                            testMode = (int)TEST_MODE.START;
                            md_last_state = TEST_MODE.WAIT_DATA_ON_PRINTER;
                            break;
                        }

                        // If testMode is still WAIT_DATA_ON_PRINTER after this call, md_last_state
                        // records it. A START that follows then runs the slide-count wait, or, on
                        // a stop, releases testSemaphore.
                        testModeWaitDataOnPrinter(this);

                        if (testMode == (int)TEST_MODE.WAIT_DATA_ON_PRINTER)
                            md_last_state = TEST_MODE.WAIT_DATA_ON_PRINTER;
                        break;

                    case (TEST_MODE.DONE):

                        // DONE and ERROR both return to START and record themselves in
                        // md_last_state, so that START skips the slide-count wait.
                        testMode = (int)TEST_MODE.START;
                        md_last_state = TEST_MODE.DONE;
                        break;

                    case (TEST_MODE.ERROR):

                        // give OS time to do something
                        Thread.Sleep(10);

                        testMode = (int)TEST_MODE.START;
                        md_last_state = TEST_MODE.ERROR;
                        break;
                }

                // Each outer pass ends with a one-second sleep, so a testMode change made from
                // another thread is picked up within about a second.
                Thread.Sleep(1000);
            }
        }
    }
}
