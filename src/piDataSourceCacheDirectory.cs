/*
 * Polls a cache directory for ".id" input files, and an output folder derived from it, as a
 * file-based piDataSource. checkCacheDir builds the input and output piCacheFiles pair once the
 * directory exists. Until then exists is false and output polling is skipped. On each checkInput
 * poll, manageInput gathers ready ".id" files into a batch sorted by creation time and waits until
 * the batch size holds for waitForStable polls. It then locks and processes the files one at a
 * time, and handleFileAccept moves on or returns to monitoring. Each checkOutput poll steps a
 * separate output state machine that hands a pending file over and waits for its numeric result
 * and its removal.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace bralaVo
{
    public class piDataSourceCacheDirectory : piDataSource
    {

        /// <summary>
        /// Both piCacheFiles stay null until checkCacheDir finds the directory; exists tests the
        /// pair.
        /// </summary>
        piCacheFiles inputFiles = null;
        private enum inputModeType { MONITERING = 1, WAIT_FOR_STABLE = 2, BATCH_WAIT_START = 3 };
        piCacheFiles outputFiles = null;
        /// <summary>
        /// SEND_OBJECT, WAIT_PENDING and WAIT_FOR_DELETE are only entered from inside the switch;
        /// SEND_OBJECT moves on to WAIT_PENDING on the next poll.
        /// </summary>
        private enum outputModeType { MONITERING = 1, SEND_OBJECT = 2, WAIT_PENDING = 3, WAIT_FOR_DELETE = 4 };

        /// <summary>
        /// Holds the pending file's name and content behind a lock. pendingFile reads its name, and
        /// reset clears it.
        /// </summary>
        fileInfo pending = new fileInfo();
        /// <summary>
        /// Name and data are read and written under one private lock, so threads see whole values.
        /// stringData is a plain field that only clear and clearData set under that lock.
        /// </summary>
        private class fileInfo
        {
            public byte[] data
            {
                get { lock (lockThis) { return _data; } }
                set { lock (lockThis) { _data = value; } }
            }
            public string name
            {
                get { lock (lockThis) { return _name; } }
                set { lock (lockThis) { _name = value; } }
            }
            public string stringData;
            object lockThis = new object();
            byte[] _data;
            string _name;

            public fileInfo()
            {
                clear();
            }
            public void clear()
            {
                lock (lockThis)
                {
                    _data = new byte[0];
                    _name = "";
                    stringData = "";
                }
            }
            /// <summary>
            /// True only when name, data and stringData are all empty, as after construction or
            /// clear.
            /// </summary>
            public bool isClear { get { lock (lockThis) { return _name == "" && _data.Length == 0 && stringData == ""; } } }
            /// <summary>
            /// Drops the content but keeps the name.
            /// </summary>
            public void clearData()
            {
                lock (lockThis)
                {
                    _data = new byte[0];
                    stringData = "";
                }
            }
        }


        /// <summary>
        /// Each pending value has its own lock object, so reading one never waits on the other.
        /// </summary>
        object lockPendingResult = new object();
        int _pendingResult = 0;
        object lockPendingResultIn = new object();
        bool _pendingResultIn = false;
        

        [Browsable(false)]
        public override string pendingFile
        {
            get { return pending.name; }
        }
        /// <summary>
        /// Set from the first results entry in WAIT_PENDING; only a nonzero value moves output on
        /// to WAIT_FOR_DELETE. reset puts it back to 0.
        /// </summary>
        [Browsable(false)]
        public int pendingResult
        {
            get { lock (lockPendingResult) { return _pendingResult; } }
            set { lock (lockPendingResult) { _pendingResult = value; } }
        }
        [Browsable(false)]
        public bool pendingResultIn
        {
            get { lock (lockPendingResultIn) { return _pendingResultIn; } }
            set { lock (lockPendingResultIn) { _pendingResultIn = value; } }
        }

        public const string FT_ALL = "All";

        public const string ITEM_CACHE_DIRECTORY = "cacheDirectory";
        string _cacheDirectory;
        [DisplayName("Path")]
        [Editor(typeof(cacheDirectoryTypeEditor), typeof(UITypeEditor))]
        public string cacheDirectory
        {
            get { return _cacheDirectory; }
            set { _cacheDirectory = value; }
        }
        public const string ITEM_FILE_TYPE = "fileType";
        /// <summary>
        /// BINARY makes the file sets and ReadJSON work in binary mode; TEXT is the default.
        /// </summary>
        piFileType _fileType = piFileType.TEXT;
        [DisplayName("File Type")]
        [Editor(typeof(fileTypeTypeEditor), typeof(UITypeEditor))]
        public piFileType fileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        /// <summary>
        /// Stems (file names without directory or ".id") of the current batch, oldest first after
        /// sortBatchFiles; startNextBatchFile takes them from the front.
        /// </summary>
        List<string> batchFiles = new List<string>();
        int inputMode = (int)inputModeType.MONITERING;
        /// <summary>
        /// stableCounter counts consecutive polls whose batch size equals stableFileCount, the size
        /// seen when counting restarted.
        /// </summary>
        int stableCounter = 0;
        int stableFileCount = 0;
        int outputMode = (int)outputModeType.MONITERING;
        /// <summary>
        /// Start of the current WAIT_FOR_DELETE timeout window.
        /// </summary>
        DateTime dtPendingLast = DateTime.MinValue;
        const int PENDING_TIMEOUT_MS = 10000;

        #region Housekeeping
        public piDataSourceCacheDirectory()
        {
            cacheDirectory = "c:\\chrom_cache";            
        }
        public override void init(string id)
        {
            base.init(id);
            log.init("new piDataSourceCacheDirectory()");
        }
        /// <summary>
        /// Builds the pair only once, and only when the configured directory exists. The output
        /// directory comes from the input piCacheFiles. Both take the binary flag from fileType at
        /// that moment, so a later fileType change does not rebuild them.
        /// </summary>
        public override void checkCacheDir()
        {
            if (!exists)
            {
                if (Directory.Exists(cacheDirectory))
                {
                    inputFiles = new piCacheFiles(cacheDirectory, fileType == piFileType.BINARY);
                    outputFiles = new piCacheFiles(inputFiles.getOutputDirectory(), fileType == piFileType.BINARY);
                }
            }
        }

        public override string ToString()
        {
            return "piDataSourceCacheDirectory";
        }

        #region XML
        
        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            base.ToXML(ref xd, ref xnMain);
            Utilities.addValue(ref xd, ref xnMain, ITEM_CACHE_DIRECTORY, cacheDirectory);
            Utilities.addValue(ref xd, ref xnMain, ITEM_FILE_TYPE, fileType.ToString());            
        }
        public override void FromXML(XmlNode pxn)
        {
            base.FromXML(pxn);
            // A missing cacheDirectory element keeps the current path.
            cacheDirectory = Utilities.getString(pxn, ITEM_CACHE_DIRECTORY, cacheDirectory);
            // Parse throws if the stored text is not a piFileType name. A missing element
            // falls back to the current value.
            fileType = piFileType.Parse(Utilities.getString(pxn, ITEM_FILE_TYPE, fileType.ToString()));
        }
        #endregion
        #endregion

        #region Sampling
        [Browsable(false)]
        public bool exists { get { return inputFiles != null && outputFiles != null; } }
        public override void clearPendingData()
        {
            if (exists)
                outputFiles.clearPending();
        }

        public override void checkInput(string id)
        {
            manageInput(id);
        }
        /// <summary>
        /// All output work happens by side effect; the return is null on every path.
        /// </summary>
        public override byte[] checkOutput(string id)
        {
            if (exists)
                manageOutput(id);
            return null;
        }
        /// <summary>
        /// Uses outputFiles without an exists check, so checkCacheDir must already have built the
        /// file sets.
        /// </summary>
        public override void reset()
        {
            inputMode = (int)inputModeType.MONITERING;
            outputMode = (int)outputModeType.MONITERING;
            outputFiles.clearPending();
            outputFiles.clearResults();
            pendingResult = 0;
            pendingResultIn = false;
            pending.clear();
        }
        #endregion
        #region Input
        
        /// <summary>
        /// Handles the file currently locked in inputFiles: it reads the file, passes the data to
        /// onInputFile, journals and accepts the result, then writes any package output. A false
        /// LockedFirst returns at once, and an empty id means no file is locked.
        /// </summary>
        public void processNextInputFile()
        {
            log.addDebug("Reading sample");
            string id;
            if (!inputFiles.LockedFirst(out id))
            {
                log.addDebug("id == null");
                return;
            }
            if (id != "")
            {
                log.addDebug("id == " + id);
                // Reading follows the binary flag from fileType; a null result skips accept and
                // output, so the file stays locked for the next poll.
                object data = inputFiles.ReadJSON(id, fileType == piFileType.BINARY);
                if (data != null)
                {
                    log.addTraceEnd("we got one!", "id = " + id, false);
                    piPackage pkg = onInputFile(id, data);
                    // Journaling happens only for a package without error and when journaling is
                    // not OFF.
                    if (pkg != null && string.IsNullOrEmpty(pkg.error) && (journaling != journalingType.OFF))
                    {
                        int action = pkg.journalAction;
                        // A package with no journal action falls back on the setting: ACCEPTED
                        // journals as accepted, and any other non-OFF setting journals as all.
                        if (action == (int)journalActionType.none)
                            action = (journaling == journalingType.ACCEPTED) ? (int)journalActionType.accepted : (int)journalActionType.all;
                        Utilities.journal(journalPath, id, data, ref log, action == (int)journalActionType.accepted);
                    }
                    // When no package comes back, PENDING is passed as the accept result.
                    handleFileAccept((pkg != null) ? pkg.generalResult : acceptResultType.PENDING);
                    // Output is written only for an error-free package, after the accept step has
                    // already set inputMode.
                    if(pkg != null && string.IsNullOrEmpty(pkg.error))
                        generateOutput(pkg);
                }
                else
                {
                    log.addDebug("data == null");
                }              
            }
            else
                log.addDebug("No files");
        }
        /// <summary>
        /// Replaces each stem with the entry getFirstLocked returns for it and orders the entries
        /// by creation time, oldest first. Null entries sort first and are then dropped, so the
        /// batch can shrink. A single stem is left untouched.
        /// </summary>
        public void sortBatchFiles()
        {
            if (batchFiles.Count == 1)
                return;
            List<piCacheFiles.piCacheFileActive> list = new List<piCacheFiles.piCacheFileActive>();
            foreach (string fn in batchFiles)
            {
                log.addDebug("sortBatchFiles() - fn = " + fn);
                list.Add(inputFiles.getFirstLocked(fn));
            }
            list.Sort(delegate(piCacheFiles.piCacheFileActive f1, piCacheFiles.piCacheFileActive f2) { if (f1 == null && f2 == null) return 0; else if (f1 == null) return -1; else if (f2 == null) return 1; else return f1.file.CreationTimeUtc.CompareTo(f2.file.CreationTimeUtc); });
            log.addDebug("sortBatchFiles() - Count = " + list.Count.ToString());
            batchFiles.Clear();
            foreach (piCacheFiles.piCacheFileActive fInfo in list)
            {
                if (fInfo != null)
                    batchFiles.Add(fInfo.name.Substring(0, fInfo.name.Length - 3));
            }
        }
        /// <summary>
        /// Releases the current lock, then pops the oldest stem and locks its ".id" file. Returns
        /// false only when the batch is empty. A failed lock is logged yet still returns true, and
        /// the stem is gone from the batch either way.
        /// </summary>
        public bool startNextBatchFile()
        {
            inputFiles.releaseLockedFirst();
            if (batchFiles.Count == 0)
                return false;
            string fn = batchFiles[0];
            batchFiles.RemoveAt(0);
            string id;
            if (!inputFiles.LockedFirst(fn + ".id", out id))
            {
                log.addError("Failed to get locked file: " + fn + ".id");
            }
            else
            {
                log.addDebug("Starting: " + id);
            }
            return true;
        }
        /// <summary>
        /// Rebuilds batchFiles from every ".id" file in the cache directory and skips one whose
        /// name prefix also matches a path containing "Process". Returns whether any stem got in,
        /// and false when the file sets are not built.
        /// </summary>
        public bool createInputBatch()
        {
            if (!exists)
                return false;
            string[] fNames = Directory.GetFiles(cacheDirectory, "*.id");
            batchFiles = new List<string>();
            foreach (string fn in fNames)
            {
                // Get rid of .id
                string fnFixed = fn.Remove(fn.Length - 3);
                log.addDebug("createInputBatch() - .id: " + fnFixed);
                Boolean newBatch = true ;
                string myfn;
                // The start index skips the directory and its separator, and the ".id" is already
                // removed, so "C:\d\ab1234.id" gives "ab1234".
                myfn = fnFixed.Substring(cacheDirectory.Length+1, fnFixed.Length-cacheDirectory.Length-1);
                log.addDebug("createInputBatch() - searching " + myfn);

                foreach (string infn in fNames)
                {
                    // Search if there are more than one input file
                    log.addDebug("createInputBatch() - check " + infn);
                    // Other ".id" files are only logged; they join the same batch.
                    if (infn != fn)
                    {
                        log.addDebug("createInputBatch() - There is another entry in list: " + infn);
                    }
                }
                // The prefix search drops the stem's last 4 characters; a shorter stem searches
                // every file.
                string[] infilenames = Directory.GetFiles(cacheDirectory, myfn.Remove(Math.Max(myfn.Length -4, 0))+"*");

                foreach (string infn in infilenames)
                {
                    // Search for a file that is still being processed
                    log.addDebug("createInputBatch() - check " + infn);

                    // The test runs on the whole path, so the directory part can match too.
                    if (infn.Contains("Process"))
                    {
                        log.addDebug("createInputBatch() - There is a process file in list: " + infn);
                        newBatch = false;
                    }


                }
                if (newBatch)
                {
                    log.addDebug("createInputBatch() - New batch " + fn);
                    // Stores the stem with directory, separator and ".id" removed, the same text
                    // as myfn.
                    batchFiles.Add(fn.Substring(cacheDirectory.Length+1, fn.Length-cacheDirectory.Length-4));
                }
            }
            return batchFiles.Count > 0;
        }
        /// <summary>
        /// Steps the input state machine once per poll. A poll with no ready files leaves the
        /// stability counters as they were.
        /// </summary>
        public void manageInput(string id)
        {
            log.addTraceStart();
            switch (inputMode)
            {
                case (int)inputModeType.MONITERING:
                    if (createInputBatch())
                    {
                        sortBatchFiles();
                        bool stable = false;
                        // With waitForStable 3 and two files: poll 1 sets stableFileCount to 2 and
                        // the counter to 0, and polls 2, 3 and 4 raise the counter to 1, 2 and 3.
                        // Poll 4 is stable, so it resets the counters, switches to
                        // BATCH_WAIT_START and locks the oldest file. Any change in size restarts
                        // the count.
                        if (batchFiles.Count == stableFileCount)
                        {
                            stableCounter++;
                            if (stableCounter >= waitForStable)
                                stable = true;
                        }
                        else
                        {
                            stableFileCount = batchFiles.Count;
                            stableCounter = 0;
                        }
                        if (stable)
                        {
                            log.addDebug("MONITERING - stable");
                            stableCounter = 0;
                            stableFileCount = 0;
                            inputMode = (int)inputModeType.BATCH_WAIT_START;
                            startNextBatchFile();
                        }
                    }
                    break;
                // While a file stays locked it is processed; otherwise the next batch file is
                // locked. startNextBatchFile's result is ignored, so an empty batch leaves the
                // mode here; only handleFileAccept with PENDING or reset sets it back to
                // MONITERING.
                case (int)inputModeType.BATCH_WAIT_START:
                    string sid;
                    if (inputFiles.LockedFirst(out sid) && sid != "")
                        processNextInputFile();
                    else
                        startNextBatchFile();
                    break;
            }
            log.addTraceEnd();
        }

        /// <summary>
        /// Steps the output state machine once per poll. MONITERING either copies a pending file
        /// out or passes a locked output file to onOutputFile. SEND_OBJECT waits one poll,
        /// WAIT_PENDING reads results until one is nonzero, and WAIT_FOR_DELETE waits for the
        /// pending lock to go.
        /// </summary>
        public void manageOutput(string id)
        {
            log.addTraceStart("output = " + id);

            bool stopLogging = false;
            switch (outputMode)
            {
                case (int)outputModeType.MONITERING:
                    // A successful copy starts a handover; old results are cleared so WAIT_PENDING
                    // reads only the answer to this file.
                    if (outputFiles.copyPending())
                    {
                        outputFiles.clearResults();
                        outputMode = (int)outputModeType.SEND_OBJECT;
                        log.addDebug("State = SEND_OBJECT");
                    }
                    else
                    {
                        string pendingFile;
                        if (outputFiles.LockedFirst(out pendingFile))
                        {
                            onOutputFile(pendingFile);
                            outputFiles.releaseLockedFirst();
                        }
                    }
                    break;
                case (int)outputModeType.SEND_OBJECT:
                    // The pending copy is out: wait for the other side's result
                    outputMode = (int)outputModeType.WAIT_PENDING;
                    log.addDebug("State = WAIT_PENDING");
                    break;
                case (int)outputModeType.WAIT_PENDING:
                    pendingResult = outputFiles.ResultsFirstInt();
                    // The first result is deleted even when it is 0, so each poll in WAIT_PENDING
                    // consumes one entry.
                    outputFiles.ResultsDeleteFirst();
                    if (pendingResult != 0)
                    {
                        dtPendingLast = DateTime.Now;
                        outputMode = (int)outputModeType.WAIT_FOR_DELETE;
                        log.addDebug("State = WAIT_FOR_DELETE(" + pendingResult.ToString() + ")");
                    }
                    break;
                case (int)outputModeType.WAIT_FOR_DELETE:
                    // Once the pending lock check fails the handover is over: pending and results
                    // are cleared and monitoring resumes.
                    if (!outputFiles.PendingLockCheck())
                    {
                        outputMode = (int)outputModeType.MONITERING;
                        outputFiles.clearPending();
                        outputFiles.clearResults();
                        log.addDebug("State = MONITERING");
                    }
                    else if ((Utilities.getElapsedMilliseconds(dtPendingLast, DateTime.Now) > PENDING_TIMEOUT_MS) && outputFiles.resultsExist())
                    {
                        outputMode = (int)outputModeType.WAIT_PENDING;
                        log.addDebug("State = WAIT_PENDING");
                    }
                    else if (Utilities.getElapsedMilliseconds(dtPendingLast, DateTime.Now) > PENDING_TIMEOUT_MS)
                        dtPendingLast = DateTime.Now;
                    break;
            }

            // Every file in the cache directory counts as stored, and every file in the output
            // directory counts as waiting to send.
            if (metrics.isNeeded(piMetrics._MT_QUEUE_DEPTH))
            {
                long sendQueueDepth = 0;
                long storeQueueDepth = 0;
                string[] fNames;
                fNames = Directory.GetFiles(cacheDirectory);
                storeQueueDepth += fNames.Length;
                fNames = Directory.GetFiles(outputFiles.directory);
                sendQueueDepth += fNames.Length;
                metrics.update(piMetrics._MT_QUEUE_DEPTH, storeQueueDepth.ToString(), sendQueueDepth.ToString());
            }

            log.addTraceEnd(!stopLogging);
        }
        /// <summary>
        /// A package's output goes to the output folder as its id's ".id" file.
        /// </summary>
        protected override void generateOutput(piPackage pkg)
        {
            // Nothing is written for a null output, and an existing file of that name is replaced.
            // byte[] output is written raw; anything else is written as its ToString text.
            if (pkg.output == null)
                return;
            string fn = Path.Combine(outputFiles.directory, pkg.id + piCacheFiles.EXT_ID);
            if (pkg.output is byte[])
                File.WriteAllBytes(fn, (byte[])pkg.output);
            else
                File.WriteAllText(fn, pkg.output.ToString());
        }
        #endregion
        #region File manage
        /// <summary>
        /// PENDING sends input back to MONITERING, which rebuilds the batch. Any other result
        /// deletes the id's ".id" file and stays in BATCH_WAIT_START, so the next poll processes
        /// the next locked or batch file. fname only appears in the log.
        /// </summary>
        public override void handleFileAccept(int acceptResult, string fname, string id)
        {
            bool stopLogging = Logger.ALL.frequency(60000) < 2;
            log.switchOn(Logger.__WARNING);
            stopLogging = stopLogging || log.addDebug("handleFileAccept(" + acceptResult + ", " + fname + ", " + id + ")");
            switch (acceptResult)
            {
                case acceptResultType.PENDING:
                    inputMode = (int)inputModeType.MONITERING;
                    break;
                default:
                    if (!inputFiles.fileDelete(id + ".id"))
                        log.addError("@id.id");
                    log.addDebug("handleFileAccept - first deleted: " + id + ".id");
                    log.addDebug("handleFileAccept - new file: " + fname + ".new");
                    inputMode = (int)inputModeType.BATCH_WAIT_START;
                    break;
            }
        }
        #endregion
    }
    #region File type
    /// <summary>
    /// Property-grid drop-down offering the TEXT and BINARY names; picking one closes the list at
    /// once.
    /// </summary>
    public class fileTypeTypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _editorService;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// The returned value is parsed as a piFileType name.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            ListBox list = new ListBox();
            list.Items.Add(piFileType.TEXT.fType);
            list.Items.Add(piFileType.BINARY.fType);
            list.SelectionMode = SelectionMode.One;
            list.SelectedValueChanged += OnListBoxSelectedValueChanged;
            _editorService.DropDownControl(list);
            // Closing without a pick returns the value passed in.
            if (list.SelectedItem != null)
            {
                value = piFileType.Parse((string)list.SelectedItem);
            }
            return value;
        }
        private void OnListBoxSelectedValueChanged(object sender, EventArgs e)
        {
            _editorService.CloseDropDown();
        }
    }
    #endregion
    #region Source dir
    /// <summary>
    /// Modal folder picker for the cache path. The result is the chosen folder's full path from
    /// DirectoryInfo, and Cancel keeps the old value.
    /// </summary>
    public class cacheDirectoryTypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _editorService;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            System.Windows.Forms.FolderBrowserDialog folderBDialog = new FolderBrowserDialog();
            folderBDialog = new FolderBrowserDialog();
            folderBDialog.ShowNewFolderButton = false;
            folderBDialog.Description = "Select file folder";
            if (folderBDialog.ShowDialog() == DialogResult.OK)
            {
                DirectoryInfo folder = new DirectoryInfo(folderBDialog.SelectedPath);
                value = folder.FullName;
            }
            return value;
        }
    }
    #endregion
}
