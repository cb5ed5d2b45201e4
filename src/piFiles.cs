/*
 * Builds every file-system path the gateway uses, rooted in the machine-wide common application
 * data folder, and creates folders on demand. init runs at start: it makes the data and Config
 * folders and reads config.xml for the process name and database folder. It then stores the
 * results in piProcess and the shared piEnvironment. The per-device helpers each combine
 * PATH_DEVICES with a device id and one subfolder, and checkDeviceDirectories creates those same
 * subfolders.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;

using System.Xml;

namespace bralaVo {
    #region XML Template
    /*
        #########################################
        <config>
           <Devices>
               <item> C:\BM1-exe\Devices </item>
           </Devices>
        </config>
    */
    #endregion

    public class piFiles {
     
        /////////////////////////////////////////////////
        // Keep this class so to set up a central location for data ... 
        // in the future a web address will be subsititued

        #region Directories And Names

        public const string COMPANY_NAME = "Contoso Labs";
        public const string APPLICATION_NAME = "Gateway";
        /// <summary>
        /// Ends in "/", so the other PATH_ values append a folder name by plain concatenation; for
        /// example, PATH_CONFIG is PATH_DATA + "Config".
        /// </summary>
        public static string PATH_DATA = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                         + "/" + COMPANY_NAME + "/" + APPLICATION_NAME + "/";

        public const string DIR_CONFIG = "Config";
        public static string PATH_CONFIG = PATH_DATA + DIR_CONFIG;

        public const string DEVICES = "Devices";
        public static string PATH_DEVICES = PATH_DATA + DEVICES;

        /// <summary>
        /// These relative values hold "/" separators that Path.Combine leaves inside the result. A
        /// path such as Devices\id\Cache/Sync therefore mixes separators, which Windows file calls
        /// accept.
        /// </summary>
        public const string CACHE_SYNC = "Cache/Sync";
        public const string CACHE_ERROR = "Cache/Error";

        public const string SOFTWARE_UPDATES = "SoftwareUpdates";

        public const string DATA_ARCHIVE = "Data/Archive";  // data from all gateway devices ... arcives all real data from all device directories
        public const string DATA_TRACKING = "Data/Tracking";
        public const string DATA_XML = "Data/XML";
        public static string PATH_TEST = PATH_DATA + "testData";
        public const string CAPTURE = "Capture";

        /// <summary>
        /// Folders under PATH_DATA, created at start; each ends in "/" (PATH_FILES + "../fonts" is the fonts folder).
        /// </summary>
        public static string PATH_FILES = PATH_DATA + "Files/";
        public static string PATH_CACHE = PATH_DATA + "Cache/";
        public static string PATH_DESCRIPTOR = PATH_DATA + "Descriptors/";

        #endregion

        public static string errorPIMLDefinitionFilename = "";
        /// <summary>
        /// volatile makes each read see the latest write made by another thread, without a lock.
        /// </summary>
        public static volatile bool requestedFileListReceived = false;

        //--------------
        public static void remoteDelete(string path) {
            // File.Delete does nothing if the file is absent, but throws when its folder is
            // missing or the file is in use.
            File.Delete(path);
        }

        //-----------------------------
        public static string pathCacheSync(string id) {

            // For id "abc" the result is PATH_DEVICES\abc\Cache/Sync. The id is not checked, and a
            // rooted id would make Path.Combine discard PATH_DEVICES.
            String path = Path.Combine(PATH_DEVICES, id);

            return Path.Combine(path, CACHE_SYNC);
        }

        //-----------------------------
        public static string pathCacheError(string id) {

            String path = Path.Combine(PATH_DEVICES, id);

            return Path.Combine(path, CACHE_ERROR);
        }


        //--------------
        public static string pathSoftwareUpdates(string id) {
            // Each path helper only builds a string; none creates the folder, which is the job of
            // checkDeviceDirectories.
            String path = Path.Combine(PATH_DEVICES, id); 
            return Path.Combine(path, SOFTWARE_UPDATES);
        }


        //-----------------------------
        public static string pathDataArchive(string id) {

            String path = Path.Combine(PATH_DEVICES, id);

            return Path.Combine(path, DATA_ARCHIVE);
        }

        //-----------------------------
        public static string pathDataXML(string id) {

            String path = Path.Combine(PATH_DEVICES, id);

            return Path.Combine(path, DATA_XML);
        }

        //--------------
        public static string pathDevice(string id) {
            return Path.Combine(PATH_DEVICES, id);
        }

        //--------------
        public static string pathDeviceData(string id) {
            String path = Path.Combine(PATH_DEVICES, id);
            // Returns the same path as pathDataXML.
            return Path.Combine(path, DATA_XML);
 
        }

        //-----------------------------
        public static string pathDataTracking(string id) {
            string path = Path.Combine(PATH_DEVICES, id);
            return Path.Combine(path, DATA_TRACKING);
        }

        //-----------------------------
        public static string pathCapture(string id) {

            String path = Path.Combine(PATH_DEVICES, id); 

            return Path.Combine(path, CAPTURE);

        }
        //--------
        public static void init() {

            // CreateDirectory creates all missing parents, so either this call or the Config one
            // alone would build the chain.
            if (!Directory.Exists(PATH_DATA))
                Directory.CreateDirectory(PATH_DATA);

            try {
                XmlDocument xdConfig = new XmlDocument();
                // A null resolver stops Load from fetching external DTDs or entities named in the
                // file.
                xdConfig.XmlResolver = null;

                if(!Directory.Exists(piFiles.PATH_CONFIG))
                    Directory.CreateDirectory(piFiles.PATH_CONFIG);

                string path = Path.Combine(piFiles.PATH_CONFIG, "config.xml");				
				// A missing config.xml throws here; the catch shows the message, and init returns
				// with piProcess and dbDirectory unchanged.
				xdConfig.Load(path);

                // The optional /config/name node sets the base process name, which the error
                // message below also uses.
                XmlNode xnName = xdConfig.SelectSingleNode("/config/name");
                if (xnName != null)
                    piProcess.baseProcessName = xnName.InnerText;

                XmlNodeList xnlConfig = xdConfig.SelectNodes("/config/dbDirectory");
                // When several dbDirectory nodes exist, the last one wins. piEnvironment.environment
                // must already exist, otherwise a NullReferenceException is caught below.
                foreach (XmlNode xnConfig in xnlConfig) {
                    piEnvironment.environment.dbDirectory = xnConfig.InnerText;
                    piProcess.dbPath = xnConfig.InnerText;

                    // The file name depends on piProcess.deviceType, so deviceType must be set
                    // before init. With dbDirectory "D:\db", a standalone device gets
                    // D:\db\gateWEIGHERstandalone.db.
                    if (piProcess.deviceType == piProcess.DEVICE_TYPE_STANDALONE)
                        piProcess.DB_FILENAME = "gateWEIGHERstandalone.db";
                    else
                        piProcess.DB_FILENAME = "gateWEIGHERvirtual.db";
                    
                    piProcess.dbPath = Path.Combine(piProcess.dbPath, piProcess.DB_FILENAME);    
                }

            }
            catch(Exception e) {
                // Errors are shown to the user and not rethrown, so callers carry on after a
                // failed init.
                String moreInfo = piProcess.baseProcessName + ".piFiles.init() - " + e.Message;
                
                MessageBox.Show(moreInfo);

            }


        }

        //--------
        public static void checkDeviceDirectories(String id) {
            // Creates eight folders under PATH_DEVICES\id; CreateDirectory also makes missing
            // parents, so the device folder itself needs no separate step.
            String path = Path.Combine(PATH_DEVICES, id);

            path = Path.Combine(path, SOFTWARE_UPDATES);
            
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, CACHE_SYNC);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, CACHE_ERROR);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, "Data");
            
            // Data is made explicitly, though the Data subfolders below would create it too.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, DATA_ARCHIVE);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, DATA_XML);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, DATA_TRACKING);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(PATH_DEVICES, id);
            path = Path.Combine(path, CAPTURE);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

        }
 
    }
}
