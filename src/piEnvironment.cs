/*
 * Holds the gateway-wide settings that a property grid edits, with one shared instance kept in the
 * static environment field. The attributes tie properties to grid categories and to converters
 * that map drop-down names to numbers. Settings are kept in two ways: FromXML and ToXML read and
 * write an environment element holding every value, while Load and Save exchange only the gateway
 * id and check frequency with the environment table of localSQLite. piFiles.init writes
 * dbDirectory into the shared instance, so that instance must exist before init runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Data.SQLite;

using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

using System.Diagnostics.Eventing;

namespace bralaVo {
    /////////////////////////////////////////////////
    // environment variables...


    // geteway ID
    // locked device

    #region XML Template
    /* 
       <environment>
            <gateway>
                    <id>guid string</id>
            </gateway>

            <locked>
                <device> guid string </device>
            </locked>
        </environment>
    */
    #endregion


    /////////////////////////////////////////////////
    class piEnvironment : piBaseObject {

        /// <summary>
        /// Shared instance used by other classes; it starts null, and piFiles.init dereferences it
        /// while reading the config file.
        /// </summary>
        public static piEnvironment environment;

        public const string ITEM_DB_DIRECTORY = "dbDirectory";
        /// <summary>
        /// Set by piFiles.init from each dbDirectory node of config.xml, and also written by ToXML
        /// and read by FromXML.
        /// </summary>
        public string dbDirectory;     // path to the PeripheralData directory ... now read in with piFiles.init()
        //... this doesn't need to get saved in the environment XML because it's read in from the config file


        public const string ITEM_GATEWAY_ID = "gatewayID";
        /// <summary>
        /// Empty Guid until Load or FromXML fills it; both parse text with new Guid, which throws
        /// FormatException on text that is not a Guid.
        /// </summary>
        public Guid     gatewayID;      // the Guid of this device


        /// <summary>
        /// Hidden from the grid; it is set through this property or by FromXML, and saved by ToXML.
        /// </summary>
        [Browsable(false)]
        public string lockedDeviceID {
            get {
                return _lockedDeviceID;
            }
            set { 
                _lockedDeviceID = value;
            }
        }

        public const string ITEM_LOCKED_DEVICE_ID = "lockedDeviceID";
        string _lockedDeviceID;     // the Guid of the locked device (empty if no locked device)

        //-------------
        [Browsable(false)]
        public bool locked {
            get {
                return _locked;
            }
            set {
                _locked = value;
            }
        }

        /// <summary>
        /// FromXML sets locked only when the element text is exactly "true"; "True", "1" or an
        /// empty element give false.
        /// </summary>
        public const string ITEM_LOCKED = "locked";
        bool _locked;               // is this process locked to the lockedDevice

        //-------------
        [Category("Laser Mode"),
         DisplayName("Enabled"),
         Editor(typeof(laserModeTypeEditor), typeof(UITypeEditor))]

        public piLaserManage laserManage {
            get { return _laserManage; }
            set { _laserManage = value; }
        }

        public const string ITEM_LASER_MODE = "laserMode";
        /// <summary>
        /// Created in the constructor; FromXML reads into this same object rather than replacing
        /// it.
        /// </summary>
        piLaserManage _laserManage;       // Manage the laser meter mode.(enable/disable and culum)
        //-------------


        #region Status Foreground Colors
        [DisplayName("Not Connected"),
            Category("Status Background Colors")]
        public Color statusNotConnected {
            get { return _statusNotConnected; }
            set {
                _statusNotConnected = value;
            }
        }

        /// <summary>
        /// Each status color has a background entry and a foreground entry; FromXML parses them
        /// with CTextUtil.string2Color and ToXML hands the Color values to appendChild.
        /// </summary>
        public const string ITEM_STATUS_NOT_CONNECTED_COLOR = "statusNotConnectedColor";
        System.Drawing.Color _statusNotConnected;

        //------------
        [Category("Status Foreground Colors"),
        DisplayName("Not Connected")]
        public Color statusNotConnectedFore {
            get { return _statusNotConnectedFore; }
            set {
                _statusNotConnectedFore = value;
            }
        }
        public const string ITEM_STATUS_NOT_CONNECTED_FORE_COLOR = "statusNotConnectedForeColor";
        System.Drawing.Color _statusNotConnectedFore;

        //----------------
        [DisplayName("Connected"),
            Category("Status Background Colors")]
        public Color statusConnected {
            get { return _statusConnected; }
            set {
                _statusConnected = value;
            }
        }

        public const string ITEM_STATUS_CONNECTED_COLOR = "statusConnectedColor";
        System.Drawing.Color _statusConnected;

        //------------
        [DisplayName("Connected"),
        Category("Status Foreground Colors")]
        public Color statusConnectedFore {
            get { return _statusConnectedFore; }
            set {
                _statusConnectedFore = value;
            }
        }
        public const string ITEM_STATUS_CONNECTED_FORE_COLOR = "statusConnectedForeColor";
        System.Drawing.Color _statusConnectedFore;

        //---------------
        [DisplayName("Error"),
            Category("Status Background Colors")]
        public Color statusError {
            get { return _statusError; }
            set {
                _statusError = value;
            }
        }

        public const string ITEM_STATUS_ERROR_COLOR = "statusErrorColor";
        System.Drawing.Color  _statusError;

        //----------------
        [Category("Status Foreground Colors"),
        DisplayName("Error")]
        public Color statusErrorFore {
            get { return _statusErrorFore; }
            set {
                _statusErrorFore = value;
            }
        }
        public const string ITEM_STATUS_ERROR_FORE_COLOR = "statusErrorForeColor";
        System.Drawing.Color  _statusErrorFore;

        #endregion

        #region Gateway
        /// <summary>
        /// Free text with no checks; it is kept by FromXML and ToXML only, not by Save.
        /// </summary>
        [DisplayName("Name"),
            Category("Gateway")]
        public string gatewayName {
            get { return _gatewayName; }
            set {
                _gatewayName = value;
            }
        }

        public const string ITEM_GATEWAY_NAME = "gatewayName";
        string _gatewayName;
        #endregion

        #region Cache

        /// <summary>
        /// The converter offers frequency names and yields a period in ms, which the setter then
        /// raises to at least 250. Picking 10 Hz gives 100, which is stored as 250, while 1 Hz
        /// gives 1000 and is kept.
        /// </summary>
        [Category("Cache Directories"),
            DisplayName("Check Frequency (ms)"),
            TypeConverter(typeof(frequencyConverter))]
        public int checkFrequency {
            get { return _checkFrequency; }
            set {
                _checkFrequency = value;
                // The minimum applies only through this setter; FromXML assigns _checkFrequency
                // directly, so an XML value of 100 stays 100, while Load goes through the setter
                // and clamps.
                if (_checkFrequency < 250)
                    _checkFrequency = 250;
            }
        }

        public const string ITEM_CHECK_FREQUENCY = "checkFrequency";
        /// <summary>
        /// Starts at 250, the same minimum the setter enforces and the value Save puts in a newly
        /// built row.
        /// </summary>
        int _checkFrequency = 250;

        //-------------------------
        [Category("Cache Directories"),
            DisplayName("Stable Count"),
            TypeConverter(typeof(stableCountConverter))]
        public int stableCount {
            get { return _stableCount; }
            set {
                _stableCount = value;
            }
        }

        public const string ITEM_STABLE_COUNT = "stableCount";
        /// <summary>
        /// Holds the count stableCountConverter produces from a piStable name (0, 1, 2, 3, 5, 8 or
        /// 13); the setter itself accepts any int.
        /// </summary>
        int _stableCount;

        #endregion     

        #region Device Screen

        /// <summary>
        /// Uses the same frequency converter, but the setter raises anything under 1000 to 1000. Of
        /// the converter's periods, only 1 Hz (1000 ms) is kept unchanged; 50 Hz (20 ms) becomes
        /// 1000.
        /// </summary>
        [Category("Device Screen"),
            DisplayName("Update Frequency (ms)"),
            TypeConverter(typeof(frequencyConverter))]
        public int screenUpdateFrequency {
            get { return _screenUpdateFrequency; }
            set {
                _screenUpdateFrequency = value;
                if(_screenUpdateFrequency < 1000)
                    _screenUpdateFrequency = 1000;
            }
        }

        public const string ITEM_SCREEN_UPDATE_FREQUENCY = "updateFrequency";
        /// <summary>
        /// Zero until set; FromXML assigns it without applying the 1000 minimum.
        /// </summary>
        int _screenUpdateFrequency;

        //-------------------------
        [Category("Device Screen"),
            DisplayName("Show")]
        public bool screenShow {
            get { return _screenShow; }
            set {
                _screenShow = value;
            }
        }

        /// <summary>
        /// Parsed with bool.Parse, which accepts "true" or "false" in any letter case and throws
        /// FormatException on other text.
        /// </summary>
        public const string ITEM_SCREEN_SHOW = "Show";
        bool _screenShow;

        //-------------------------
        [Category("Device Screen"),
            DisplayName("Size"),
            TypeConverter(typeof(screenSizeConverter))]
        public string screenSize {
            get { return _screenSize; }
            set {
                _screenSize = value;
            }
        }

        public const string ITEM_SCREEN_SIZE = "size";
        /// <summary>
        /// Holds one of the three SCREEN_SIZE strings when set through the grid; FromXML copies the
        /// element text as is, so other text can end up here.
        /// </summary>
        string _screenSize;

        public const string SCREEN_SIZE_240_400 = "240 x 400";
        public const string SCREEN_SIZE_320_533 = "320 x 533";
        public const string SCREEN_SIZE_480_800 = "480 x 800";

        //----------
        [Browsable(false)]
        public int screenWidth {
            get {
                // Maps the size string to pixels; for "320 x 533" this gives 320 here and 533 in
                // screenHeight. Null or any unknown string falls to default and gives 0.
                switch (screenSize) {
                    case SCREEN_SIZE_240_400: return 240;
                    case SCREEN_SIZE_320_533: return 320;
                    case SCREEN_SIZE_480_800: return 480;
                    default: return 0;
                }                
            }
        }

        //----------
        [Browsable(false)]
        public int screenHeight {
            get {
                switch (screenSize) {
                    case SCREEN_SIZE_240_400: return 400;
                    case SCREEN_SIZE_320_533: return 533;
                    case SCREEN_SIZE_480_800: return 800;
                    default: return 0;
                }
            }
        }

        //--------
        public static string[] getAllImageSizes() {
            // Builds a new three-element array on each call, in fixed order from smallest to
            // largest; screenSizeConverter lists it as the grid's drop-down.
            string[] names = new string[3];
            names[0] = SCREEN_SIZE_240_400;
            names[1] = SCREEN_SIZE_320_533;
            names[2] = SCREEN_SIZE_480_800;
            return names;
        }
        #endregion

        #region Keyboard Wedge
        

        /// <summary>
        /// User can select use Websiocket or ActiveX Simulator
        /// </summary>
        [Category("Keyboard Wedge"),
        Editor(typeof(keyboardWedgeTypeEditor), typeof(UITypeEditor)),
        DisplayName("Enabled")]
        public piKeyboardWedge keyboardWedge
        {
            get { return _keyboardWedge; }
            set { _keyboardWedge = value; }
        }

        public const string ITEM_KEYBOARD_WEDGE_DEVICE = "keyboardWedge";
        /// <summary>
        /// Created in the constructor; FromXML and ToXML delegate its child element to it.
        /// </summary>
        piKeyboardWedge _keyboardWedge;
            
        #endregion Keyboard Wedge

        /// <summary>
        /// Creating both helper objects here lets FromXML and ToXML call into them without null
        /// checks.
        /// </summary>
        public piEnvironment() {
            _laserManage = new piLaserManage();
            _keyboardWedge = new piKeyboardWedge();
        }

        /// <summary>
        /// The environment row (gatewayid, checkfrequency) of the local SQLite database, as Load()
        /// read it or Save() built it.
        /// </summary>
        public DataTable recordset = new DataTable("environment");

        //-------------
        /// <summary>
        /// Save the environment settings
        /// </summary>
        public bool Save(){

            // When rows already exist, this environment's check frequency and gateway id are
            // pushed to localSQLite.
            if (recordset.Rows.Count > 0) {

                // Passes the property value, so the check frequency sent is at least 250 unless
                // FromXML set the field directly.
                bralaVo.piLibrary.localSQLite.setCheckFrequency(checkFrequency);

                bralaVo.piLibrary.localSQLite.setGatewayId(gatewayID.ToString());

            }
            else {

                // With no rows, an in-memory table is built holding one row: this gateway id with
                // a check frequency of 250; Save() then writes this environment's values through
                // the branch above.
                recordset = new DataTable("environment");

                // Order: DOCTYPE (optional), XML Declaration, root element...
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode declaration = xmlDoc.CreateXmlDeclaration("1.0", System.Text.Encoding.Default.ToString(), null);
                XmlNode gatewayXNode = xmlDoc.CreateElement("gatewayID");
                gatewayXNode.InnerText = gatewayID.ToString();

                xmlDoc.AppendChild(declaration);
                xmlDoc.AppendChild(gatewayXNode);

                // The two columns use the names Load reads from its row, gatewayid and
                // checkfrequency.
                DataColumn idColm = new DataColumn("gatewayid");
                idColm.DataType = System.Type.GetType("System.String");
                recordset.Columns.Add(idColm);

                DataColumn checkFrequencyColm = new DataColumn("checkfrequency");
                checkFrequencyColm.DataType = System.Type.GetType("System.Int32");
                recordset.Columns.Add(checkFrequencyColm);

                DataRow newGateWay = recordset.NewRow();
                // A fresh row starts at 250 whatever checkFrequency holds; the recursive Save
                // below then pushes the current value.
                newGateWay["checkfrequency"] = 250;
                newGateWay["gatewayid"] = gatewayID;

                recordset.Rows.Add(newGateWay);
                // The table now holds one row, so this second call takes the first branch; the
                // recursion goes only one level deep.
                return Save();
            }

            return false;
        }

        //------------
        public bool Load() {
            // Replaces any table built by Save with the query result from localSQLite.
            recordset =
                bralaVo.piLibrary.localSQLite.
                getRecordSet("select * from environment");

            // Only the first row is read (its gateway id and check frequency); the break leaves
            // the loop after it. A non-string or badly formed gatewayID throws.
            IEnumerator e = recordset.Rows.GetEnumerator();
            // An empty result skips the loop and leaves gatewayID and checkFrequency as they were.
            while (e.MoveNext())
            {
                DataRow dr = (DataRow)e.Current;

                // local data (not critical survival data, just computer environment variables)
                gatewayID = new Guid((string)dr["gatewayID"]);
                // The unboxing cast needs the cell to hold a boxed Int32; any other type, such as
                // Int64 or DBNull, throws InvalidCastException. The property setter then raises
                // values below 250 to 250.
                checkFrequency = (int)dr["checkfrequency"];
                break;
            }
            // true when the row was found
            return recordset.Rows.Count > 0;
        }

        //--------
        public override void FromXML(XmlNode pxn) {

            // A null node, or a node not named environment, leaves every setting unchanged.
            if (pxn != null) {

                switch (pxn.Name) {

                    case "environment": {

                            // Children are read in document order and unknown names are skipped;
                            // when a name repeats, the last one wins.
                            foreach (XmlNode xn in pxn.ChildNodes) {

                                switch (xn.Name) {

                                    case ITEM_DB_DIRECTORY:     dbDirectory = xn.InnerText;     break;
                                    case ITEM_GATEWAY_ID:       gatewayID = new Guid(xn.InnerText); break;
                                    case ITEM_LOCKED_DEVICE_ID: _lockedDeviceID = xn.InnerText; break;
                                    case ITEM_LOCKED:           locked = (xn.InnerText == "true");  break;
                                    
                                    case ITEM_STATUS_NOT_CONNECTED_COLOR:       _statusNotConnected = CTextUtil.string2Color(xn.InnerText); break;
                                    case ITEM_STATUS_NOT_CONNECTED_FORE_COLOR:  _statusNotConnectedFore = CTextUtil.string2Color(xn.InnerText); break;
                                    case ITEM_STATUS_CONNECTED_COLOR:           _statusConnected = CTextUtil.string2Color(xn.InnerText); break;
                                    case ITEM_STATUS_CONNECTED_FORE_COLOR:      _statusConnectedFore = CTextUtil.string2Color(xn.InnerText); break;
                                    case ITEM_STATUS_ERROR_COLOR:               _statusError = CTextUtil.string2Color(xn.InnerText); break;
                                    case ITEM_STATUS_ERROR_FORE_COLOR:          _statusErrorFore = CTextUtil.string2Color(xn.InnerText); break;

                                    case ITEM_GATEWAY_NAME:     _gatewayName = xn.InnerText;        break;
                                    // int.Parse throws FormatException on non-numeric text, which
                                    // ends the loop and leaves later children unread. The field is
                                    // set directly, which skips the setter's 250 minimum.
                                    case ITEM_CHECK_FREQUENCY:  _checkFrequency = int.Parse(xn.InnerText); break;
                                    case ITEM_STABLE_COUNT:     _stableCount = int.Parse(xn.InnerText); break;

                                    case ITEM_SCREEN_UPDATE_FREQUENCY:  _screenUpdateFrequency = int.Parse(xn.InnerText);   break;
                                    case ITEM_SCREEN_SHOW:      _screenShow = bool.Parse(xn.InnerText);         break;
                                    case ITEM_SCREEN_SIZE:      _screenSize = xn.InnerText;                     break;

                                    // The laser and keyboard wedge children are handed whole to
                                    // their objects, which parse their own contents.
                                    case ITEM_LASER_MODE:       _laserManage.FromXML(xn);                       break;
                                    case ITEM_KEYBOARD_WEDGE_DEVICE: _keyboardWedge.FromXML(xn);                break;

                                    // These values go through the properties, which have no range
                                    // checks.
                                    case ITEM_PING_FREQUENCY:   pingFrequency = int.Parse(xn.InnerText);        break;
                                    case ITEM_PING_PORT:        pingPort = int.Parse(xn.InnerText);             break;
                                }
                            }

                        }   break;
                }
            }
        }

        //--------
        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain) {

            // Writes every setting as a child of one new environment element, using the same names
            // FromXML reads, then attaches that element to xnMain.
            XmlNode xnEnvironment = xd.CreateElement("environment");

            xnEnvironment.appendChild(ref xd, ITEM_DB_DIRECTORY, dbDirectory);
            xnEnvironment.appendChild(ref xd, ITEM_GATEWAY_ID, gatewayID);
            xnEnvironment.appendChild(ref xd, ITEM_LOCKED_DEVICE_ID, _lockedDeviceID);
            xnEnvironment.appendChild(ref xd, ITEM_LOCKED, locked);

            xnEnvironment.appendChild(ref xd, ITEM_STATUS_NOT_CONNECTED_COLOR, _statusNotConnected);
            xnEnvironment.appendChild(ref xd, ITEM_STATUS_NOT_CONNECTED_FORE_COLOR, _statusNotConnectedFore);
            xnEnvironment.appendChild(ref xd, ITEM_STATUS_CONNECTED_COLOR, _statusConnected);
            xnEnvironment.appendChild(ref xd, ITEM_STATUS_CONNECTED_FORE_COLOR, _statusConnectedFore);
            xnEnvironment.appendChild(ref xd, ITEM_STATUS_ERROR_COLOR, _statusError);
            xnEnvironment.appendChild(ref xd, ITEM_STATUS_ERROR_FORE_COLOR, _statusErrorFore);

            xnEnvironment.appendChild(ref xd, ITEM_GATEWAY_NAME, _gatewayName);
            xnEnvironment.appendChild(ref xd, ITEM_CHECK_FREQUENCY, _checkFrequency);
            xnEnvironment.appendChild(ref xd, ITEM_STABLE_COUNT, _stableCount);

            xnEnvironment.appendChild(ref xd, ITEM_SCREEN_UPDATE_FREQUENCY, _screenUpdateFrequency);
            xnEnvironment.appendChild(ref xd, ITEM_SCREEN_SHOW, _screenShow);
            xnEnvironment.appendChild(ref xd, ITEM_SCREEN_SIZE, _screenSize);

            // The helper objects write their own elements into xnEnvironment, which is passed by
            // reference.
            _laserManage.ToXML(ref xd, ref xnEnvironment);
            _keyboardWedge.ToXML(ref xd, ref xnEnvironment);

            xnEnvironment.appendChild(ref xd, ITEM_PING_FREQUENCY, pingFrequency);
            xnEnvironment.appendChild(ref xd, ITEM_PING_PORT, pingPort);

            // The element is attached only after all its children are built, so an exception above
            // adds nothing to xnMain.
            xnMain.AppendChild(xnEnvironment);

        }




        /////////////////////////////////////////////////
        //
        // Communications
        //
        public const string ITEM_PING_FREQUENCY = "pingFrequency";
        /// <summary>
        /// Represent the ping frequent from Gateway to Device
        /// </summary>
        [Category("Communications"), DisplayName("Ping Frequency (ms)")]
        [TypeConverter(typeof(frequencyConverter))]
        public int pingFrequency
        {
            get { return _pingFrequency; }
            set { _pingFrequency = value; }
        }
        /// <summary>
        /// Holds the period in ms that frequencyConverter yields; unlike checkFrequency, it has no
        /// minimum.
        /// </summary>
        int _pingFrequency;
     

        public const string ITEM_PING_PORT = "pingPort";
        /// <summary>
        /// Ping port
        /// </summary>
       [Category("Communications"), DisplayName("Ping Port")]
        public int pingPort
        {
            get { return _pingPort; }
            set { _pingPort = value; }
        }
        /// <summary>
        /// Any int is accepted; nothing limits it to a valid port range.
        /// </summary>
        int _pingPort;

        /// <summary>
        /// These strings equal the Category names used on the color properties.
        /// </summary>
        public const string CAT_STATUS_BACKGROUND_COLORS = "Status Background Colors";
        public const string CAT_STATUS_FOREGROUND_COLORS = "Status Foreground Colors";
    }
}
