using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.IO;

namespace bralaVo
{
    /* Some terminology
    *  get - an item is stored in device database.  Value is the retrieved value instead of the nominal value.
    *  poll - a region of device output that the runtime insists on polling at regular frequency (has to be on input 
    *      to the app via INPUT directory too).  We want the app to request these things as a matter of course and
    *      not require the gateway to send them in all the time.  Think of things like battery-loaded signals that
    *      may change frequently but we don't want to infect the device with this value all the time.
    */

    /* dataSource holds a data connection from where data will be requested but not pushed 
    */
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class piDataSource : piBaseObject
    {
        /// <summary>
        /// The names the type editor offers. The editor makes a TCP/IP source for DATA_SOURCE_TCPIP
        /// and a cache-directory source for anything else.
        /// </summary>
        public const string DATA_SOURCE_CACHE_DIRECTORY = "Cache Directory";
        public const string DATA_SOURCE_TCPIP = "TCPIP";

        public const string ITEM_DATA_SOURCE_TYPE = "type";
        private string _type;
        [System.ComponentModel.Browsable(false)]
        public string type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        /// <summary>
        /// Guards insertData and insertID together.
        /// </summary>
        private Object lockInsertData = new Object();
        private List<byte[]> insertData;
        /// <summary>
        /// Only the id of the latest insert is kept, not one per queued entry.
        /// </summary>
        private string insertID;
        

        // Instance methods - created / destroyed when data piConnection to a device is created / destroyed

        public static string[] getAllTypes()
        {
            return new string[] { DATA_SOURCE_CACHE_DIRECTORY, DATA_SOURCE_TCPIP };
        }

        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {

        }
        public override void FromXML(XmlNode pxn)
        {

        }

        /* checkInput is called by an app agent stub to get data from the device and merge it into 
        *  the current data model.  The directory it uses is abstract, depending on the way its implemented 
        *  one way might make more sense than another. The two routes for now are either a local cache directory
        *  or the runtime tcpip port on the device.
        */
        public virtual void checkInput(string id)
        {
            // The base only logs, so a subclass that takes input must override this.
            Gateway.debugError("piDataSource: checkInput called on base object");
        }

        /* checkOutput is the abstract stub used to implement checkOutput methods for other types of data source. 
        ** This points to 'handler' methods for the different 
        ** types of data handling, which refresh the device configuration data model.
        */
        public virtual byte[] checkOutput(string id)
        {
            Gateway.debugError("PiDataSource: checkOutput called on base object");
            return null;
        }

        /* returns the name of a pending file to send */
        [Browsable(false)]
        public virtual string pendingFile
        {
            get
            {
                return "";
            }
        }


        
        /* check the input and output caching directories exist, and create them if they do not. */
        public virtual void checkCacheDir()
        {
            return;
        }

        public virtual void init(string id)
        {
            return;
        }
        
        /* this method is called by the Gateway -  after notification of a create/write event in the INPUT directory
        ** which the Gateway has interpreted as a response with an accept result ('1') - to cope with it.
        */
        public virtual void handleFileAccept(int acceptResult, string fname, string id)
        {
            return;
        }

        /* the same, for the file last handed on by onInputFile */
        public void handleFileAccept(int acceptResult)
        {
            // pendingFile is "" in the base, and inputID is "" until onInputFile has run.
            handleFileAccept(acceptResult, pendingFile, inputID);
        }
        /// <summary>
        /// Here REJECTED is 0, while piComMessage has ACCEPTED 1 and REJECTED 2. The two sets agree
        /// only on ACCEPTED.
        /// </summary>
        public static class acceptResultType
        {
            public const int REJECTED = 0;
            public const int ACCEPTED = 1;
            public const int PENDING = 2;
        }

        #region Handing on
        /// <summary>
        /// Both enums list the same three levels in the same order, so their values line up as 0,
        /// 1, 2.
        /// </summary>
        public enum journalingType { OFF, ACCEPTED, ALL };
        public enum journalActionType { none, accepted, all };

        public Logger log = new Logger();
        public piMetrics metrics = new piMetrics();

        private journalingType _journaling = journalingType.OFF;
        [DisplayName("Journaling")]
        public journalingType journaling
        {
            get { return _journaling; }
            set { _journaling = value; }
        }
        private string _journalPath = "";
        [DisplayName("Journal File")]
        public string journalPath
        {
            get { return _journalPath; }
            set { _journalPath = value; }
        }
        /* polls a batch must stay the same before it is taken: the cache directories' Stable Count */
        [Browsable(false)]
        public int waitForStable
        {
            get { return piEnvironment.environment.stableCount; }
        }

        /* set by whatever takes this source's files: it gets each file's id and data and gives back a
        *  package with the accept result; with none set no package comes back and the file stays pending.
        */
        public Func<string, object, piPackage> fileHandler;
        private string inputID = "";

        protected piPackage onInputFile(string id, object data)
        {
            // The id is recorded before the handler runs, even with no handler or a null package,
            // so handleFileAccept(int) then refers to this file.
            inputID = id;
            piPackage pkg = (fileHandler != null) ? fileHandler(id, data) : null;
            if (pkg != null)
                pkg.id = id;
            return pkg;
        }
        /* a file waiting on the output side ("" when there is none) */
        protected virtual void onOutputFile(string id)
        {
            if (id != "")
                log.addDebug("output waiting: " + id);
        }
        /* hands a package's output to the output side; the base has none */
        protected virtual void generateOutput(piPackage pkg)
        {
        }
        #endregion

        /* when we have sent all the data we have waiting to go on the input directory, clear the Gateway's 
        *  pending data buffer.
        */
        public virtual void clearPendingData()
        {
            return;
        }

        public virtual void reset()
        {
            return;
        }

        // Insert data method - allows behind the scenes input to the data agent, for states and status messages
        // note data passed in this method has to be in the appropriate Data Model format for the data source, because
        // there might be more than one TextTranslator working on the same data.  This mechanism is for generic 'hard-coded' inserts
        // (like forcing back a device manager to the right state in the event of cache corruption.
        public void insertDataToInputDir(byte[] data, string id)
        {
            // Entries queue in order, and a later call's id replaces insertID for every entry
            // still queued.
            lock (lockInsertData)
            {
                insertData.Add(data);
                insertID = id;
            }
        }

        /// <summary>
        /// Returns the oldest entry first, and null once the queue is empty.
        /// </summary>
        public byte[] getNextInsertData()
        {
            byte[] ret = null;
            lock (lockInsertData)
            {
                if (insertData.Count > 0)
                {
                    ret = insertData[0];
                    insertData.RemoveAt(0);
                }
            }
            return ret;
        }
       
        public piDataSource()
        {
            insertData = new List<byte[]>();
        }

        /* from a device's dataSource element: its type, then whatever FromXML reads */
        public piDataSource(XmlNode pxn) : this()
        {
            // The element needs a "type" child. FromXML is virtual, so a subclass's override runs
            // here, before that subclass's constructor body.
            type = pxn[ITEM_DATA_SOURCE_TYPE].InnerText;
            FromXML(pxn);
        }

        /* the translator this source's data goes through */
        private piTranslator _translator;
        [Browsable(false)]
        public piTranslator translator
        {
            get { return _translator; }
            set { _translator = value; }
        }
    }

    // The dataSourceTypeEditor is used in the protocol setup window by both translators and
    // processes.
    public class dataSourceTypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _editorService;
      
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
      
        /// <summary>
        /// Any pick returns a new source object, so the old source's settings are not carried over.
        /// Anything but DATA_SOURCE_TCPIP gives a cache-directory source.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (_editorService != null)
            {
                ListBox lb = new ListBox();
                lb.SelectedValueChanged += new EventHandler(OnListBoxSelectedValueChanged);
                lb.Items.Add(piDataSource.DATA_SOURCE_CACHE_DIRECTORY);
                lb.Items.Add(piDataSource.DATA_SOURCE_TCPIP);

                if (value != null) lb.SelectedItem = value;
                _editorService.DropDownControl(lb);
                object selected = lb.SelectedItem;
                lb.Dispose();

                if (selected == null)
                    return value;
                else
                    return selected.Equals(piDataSource.DATA_SOURCE_TCPIP) ? (piDataSource)new piDataSourceTCPIP() : new piDataSourceCacheDirectory();

            }
            return value;
        }

        private void OnListBoxSelectedValueChanged(object sender, EventArgs e)
        {
            _editorService.CloseDropDown();
        }
    }
}
