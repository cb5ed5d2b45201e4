/*
 * A run screen that finds the next group of record files, moves them from the output folder
 * through the input folder to the send folder, and shows the group's first general line with its
 * instrument lines in a two-column grid. getNextFile prefers the oldest complete sync group in
 * bralaVo.OUTPUT_DIR, whose files copyRecordsToSync reads and moves into bralaVo.INPUT_DIR, but
 * takes the oldest archived All file when that file was created earlier. addToList, which the list
 * and tree selection handlers also call, drives the whole process on the UI thread and switches
 * which controls are visible while it works. The four string lists are shared between these steps
 * and rebuilt for each group.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace bralaVo
{
    public class ucRun : UserControl
    {
        /// <summary>
        /// Shared instance created along with the type; every new ucRun builds its own controls.
        /// </summary>
        public static ucRun uc = new ucRun();

        /// <summary>
        /// Lines of the group's general, sequence, instrument and injection files;
        /// copyRecordsToSync and addToList each replace these with new lists before reading a
        /// group.
        /// </summary>
        private List<string> general;
        private List<string> sequence;
        private List<string> instrument;
        private List<string> injection;        

        /// <summary>
        /// Mirrors pnlImage.Visible and is set only through configureShowImage.
        /// </summary>
        private bool showImage;

        /// <summary>
        /// Holds the table bound by initDataView so that tsbDataDirection_Click can reach it; null
        /// until initDataView first runs.
        /// </summary>
        private BindingSource bs;
        #region Constants
        const string PI_TAG = "#pi";
        const string CMD_DATA_RAW = "0";            // Data item without periods #0#
        const string CMD_DATA_DELIM_FOLLOWS = "1";   // Data item with a delimter following the # #1#
        #endregion
        public ucRun()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializing implementation for ListBox's DataGridView
        /// </summary>
        /// <param name="dt"></param>
        public void initDataView(DataTable dt)
        {
            // When called from another thread, the work is marshalled to the grid's UI thread and
            // this method runs again there.
            if (dgvRun.InvokeRequired)
            {
                initDataViewCallBack d = new initDataViewCallBack(initDataView);
                dgvRun.Invoke(d, dt);
            }
            else
            {
                if (dgvRun != null && !dgvRun.IsDisposed)
                {
                    bs = new BindingSource(dt, "");

                    // Create DataGridView column
                    dgvRun.DataSource = null;
                    // DataSource is cleared first so the two columns can be set up by hand;
                    // AutoGenerateColumns is then turned off so that binding adds no columns of
                    // its own.
                    dgvRun.ColumnCount = 2;

                    // Set column headers datagridview
                    dgvRun.Columns[0].HeaderText = "Item Title";
                    dgvRun.Columns[1].HeaderText = "Item Value";

                    // Set auto generate columns false
                    dgvRun.AutoGenerateColumns = false;
                    
                    // Set up column 1
                    dgvRun.Columns[0].DataPropertyName = "Title";
                    // The widths split the grid's current width one quarter to three quarters, so
                    // 662 pixels gives 165 and 496.
                    dgvRun.Columns[0].Width = dgvRun.Size.Width / 4;                    

                    // Set up column 2
                    dgvRun.Columns[1].DataPropertyName = "Data";
                    dgvRun.Columns[1].Width = (dgvRun.Size.Width * 3) / 4;                    

                    // Set source
                    dgvRun.DataSource = bs;
                    // The toolbar holding the direction button appears only once a table has been
                    // bound.
                    tsData.Visible = true;
                    dgvRun.Invalidate();
                }
            }
        }
        public void refreshDataView(DataTable dt)
        {
            if (dgvRun.InvokeRequired)
            {
                refreshDataViewCallBack d = new refreshDataViewCallBack(refreshDataView);
                dgvRun.Invoke(d, dt);
            }
            else
            {
                dgvRun.AutoGenerateColumns = false;                
                // Binds the table directly rather than through bs, which still points at the table
                // it was given.
                dgvRun.DataSource = dt;
                dgvRun.Columns[0].DataPropertyName = "Title";
                dgvRun.Columns[1].DataPropertyName = "Data";
                dgvRun.Invalidate();
            }
        }
        /// <summary>
        /// In addToList, pnlImage's visibility decides whether lbRun or tvInfo is hidden and later
        /// restored while a record is processed.
        /// </summary>
        public void configureShowImage(bool show)
        {
            showImage = show;
            if (showImage)
            {
                pnlImage.Visible = true;
                showImage = true;
            }
            else
            {
                pnlImage.Visible = false;
                showImage = false;
            }
        }
        #region Screen FileHelpers  
        /// <summary>
        /// Returns an empty string when neither folder has a candidate and the sync group's name
        /// when there is no archive file; otherwise it returns whichever of the two has the earlier
        /// CreationTime.
        /// </summary>
        public string getNextFile()
        {
            string filename = "";
            // Start off by finding the oldest file in the out folder
            filename = getOldestSyncFilename(bralaVo.OUTPUT_DIR);

            // Now find the oldest file in the archive folder.  Only one file is needed for comparison             
            string oldestArchive = getOldestFilename(bralaVo.ARCHIVE_DIR);

            // If we have an old set of out and in files...
            if (filename != "")
            {
                // We checked for unmatches above.  
                if (oldestArchive != "")
                {
                    FileInfo fiTemp = new FileInfo(filename);
                    FileInfo fiArchive = new FileInfo(oldestArchive);
                    // Ties keep the sync group, since only a strictly earlier archive file
                    // replaces it.
                    if (fiArchive.CreationTime < fiTemp.CreationTime)
                    {
                        filename = oldestArchive;                        
                    }
                }
            }
            else if (oldestArchive != "")
                filename = oldestArchive;

            return filename;
        }

        #endregion

        #region Screen List Implementation
        /*
         * Runner is odd, because the items themselves are in fact synchronous,
         * but they can be grouped.
         */
        public string getOldestSyncFilename(string dir)
        {
            // Scans bralaVo.OUTPUT_DIR for out.sync.*.txt files, oldest first, and acts only when
            // there are at least three of them; with fewer it returns an empty string.
            string file = "";
            // The value 3 doubles as a rescan flag: the loop runs again only after stale files
            // have been deleted.
            long rescan = 3;
            while (rescan == 3)
            {
                rescan = 0;
                DirectoryInfo di = new DirectoryInfo(bralaVo.OUTPUT_DIR);
                if (di.Exists == false)
                    return file;
                FileInfo[] fiTempsByName = di.GetFiles("out.sync.*.txt");
                // Sort the list by the order it was created (system time)                
                Array.Sort(fiTempsByName, delegate(FileInfo fi1, FileInfo fi2) { return fi1.CreationTime.CompareTo(fi2.CreationTime); });
                // If we have more than one set of general, parts, lotsize or Fields...
                if (fiTempsByName.Length >= 3)
                {
                    // Since we're sorted, grab up the first element. That's our oldest grouped file type.
                    string oldestOut = fiTempsByName[0].Name;
                    // Strips the fixed prefix and suffix, so "out.sync.ab12.txt" gives "ab12", the
                    // id shared by the group's general, instrument, sequence and injection files.
                    string guid = oldestOut.Replace("out.sync.", "");
                    guid = guid.Replace(".txt", "");
                    if (guid != "")
                    {
                        // Okay, we have three matching files (with same guid), have the oldest matching guid and want
                        // to send it over to our screen.  This call will also move the files over and close 
                        // their streams, and try to delete them.
                        copyRecordsToSync(guid);
                        // Returned even when copyRecordsToSync has stopped early because one of
                        // the group's files was missing.
                        file = "out.all." + guid + ".txt";
                    }
                    else
                    {
                        foreach (FileInfo fi in fiTempsByName)
                        {
                            // With an empty id, every sync file older than three minutes is
                            // deleted and the folder is scanned again; if none is that old, the
                            // loop ends and an empty string is returned.
                            if ((DateTime.Now - fi.CreationTime).TotalMinutes > 3)
                            {
                                fi.Delete();
                                rescan = 3;
                            }
                        }
                    }
                }
            }
            return file;
        }
        public string getOldestFilename(string dir)
        {
            string file = "";
            FileInfo[] fiTempsByName = null;
            try
            {
                DirectoryInfo di = new DirectoryInfo(dir);
                if (di.Exists == false)
                    return file;                 
                // Looks in dir for All.*.txt files and picks the oldest by CreationTime; a missing
                // folder or an error gives an empty string.
                fiTempsByName = di.GetFiles("All.*.txt");
                Array.Sort(fiTempsByName, delegate(FileInfo fi1, FileInfo fi2) { return fi1.CreationTime.CompareTo(fi2.CreationTime); });

                if (fiTempsByName.Length > 0)
                {
                    file = fiTempsByName[0].Name;
                }
            }
            catch (Exception ex)
            {
                Gateway.debugError("getOldestFilename " + dir + ": " + ex.Message);
            }
            finally
            {
                // Runs on every exit path but moves a file only when one was chosen, so an early
                // return, or an exception before the choice, moves nothing.
                if (file != "")
                {
                    // okay, we have a file we want to operate with.
                    // First, check to see if out has an equal one (could have been missed)                                 
                    // Move the two files over into the archive folder
                    foreach (FileInfo fi in fiTempsByName)
                    {
                        if (fi.Name.Equals(file) == true)
                        {
                            FileInfo fiMove = new FileInfo(dir + @"\" + fi.Name);
                            // FileInfo.MoveTo throws if a file of that name already exists at the
                            // destination, and the exception leaves this method.
                            fiMove.MoveTo(bralaVo.ARCHIVE_DIR + @"\" + fi.Name);
                            break;
                        }
                    }
                }
            }
            return file;
        }
        /// <summary>
        /// Tests each string for c as a substring; an empty list gives false.
        /// </summary>
        public bool containsChar(char c, List<string> list)
        {
            foreach (string s in list)
                if (s.Contains(c + ""))
                    return true;
            return false;
        }
        /// <summary>
        /// Gives a comma when general or sequence contains one, replaced by '|' when instrument or
        /// injection contains one; with neither, the default char '\0' is returned.
        /// </summary>
        public char getDelim()
        {
            // Get the delims from all the lists
            char delim = new char();
            if (containsChar(',', general) == true)
                delim = ',';
            else if (containsChar(',', sequence) == true)
                delim = ',';
            if (containsChar('|', instrument) == true)
                delim = '|';
            else if (containsChar('|', injection) == true)
                delim = '|';
            return delim;
        }
        /// <summary>
        /// Reads the group's general, instrument, sequence and injection files from
        /// bralaVo.OUTPUT_DIR in that order, removing commas from every line. If any of them is
        /// missing it returns at once, leaving every file in place and the lists only partly
        /// filled.
        /// </summary>
        public void copyRecordsToSync(string guid)
        {
            // Open the instrument and general files, read the content and stuff each of them
            // into both lists, then delete them.  
            injection = new List<string>();
            instrument = new List<string>();
            general = new List<string>();
            sequence = new List<string>();
            // Get our info from the general file
            if (File.Exists(bralaVo.OUTPUT_DIR + @"\" + "out.general." + guid + ".txt"))
            {
                StreamReader srTemp = new StreamReader(bralaVo.OUTPUT_DIR + @"\" + "out.general." + guid + ".txt");
                string temp = srTemp.ReadLine();
                // Now update our lists to the user knows what's going
                while (temp != null)
                {
                    if (temp.Contains(",") == true)
                        temp = temp.Replace(",", "");
                    general.Add(temp); // Existing Field
                    temp = srTemp.ReadLine();
                }
                srTemp.Close();
            }
            else
            {
                return;
            }
            // Get our info from the instrument file
            if (File.Exists(bralaVo.OUTPUT_DIR + @"\" + "out.instrument." + guid + ".txt"))
            {
                StreamReader srTemp = new StreamReader(bralaVo.OUTPUT_DIR + @"\" + "out.instrument." + guid + ".txt");
                string temp = srTemp.ReadLine();
                // Now update our lists to the user knows what's going
                while (temp != null)
                {
                    if (temp.Contains(",") == true)
                        temp = temp.Replace(",", "");
                    instrument.Add(temp); // Existing Field                
                    temp = srTemp.ReadLine();
                }
                srTemp.Close();
            }
            else
            {
                return;
            }
            // Get our info from the sequence file
            if (File.Exists(bralaVo.OUTPUT_DIR + @"\" + "out.sequence." + guid + ".txt"))
            {
                StreamReader srTemp = new StreamReader(bralaVo.OUTPUT_DIR + @"\" + "out.sequence." + guid + ".txt");
                string temp = srTemp.ReadLine();
                // Now update our lists to the user knows what's going
                while (temp != null)
                {
                    if (temp.Contains(",") == true)
                        temp = temp.Replace(",", "");
                    sequence.Add(temp); // Existing Field                
                    temp = srTemp.ReadLine();
                }
                srTemp.Close();
            }
            else
            {
                return;
            }
            // Get our info from the injection file
            if (File.Exists(bralaVo.OUTPUT_DIR + @"\" + "out.injection." + guid + ".txt"))
            {
                StreamReader srTemp = new StreamReader(bralaVo.OUTPUT_DIR + @"\" + "out.injection." + guid + ".txt");
                string temp = srTemp.ReadLine();
                // Now update our lists to the user knows what's going
                while (temp != null)
                {
                    if (temp.Contains(",") == true)
                        temp = temp.Replace(",", "");
                    injection.Add(temp); // Existing Field                
                    temp = srTemp.ReadLine();
                }
                srTemp.Close();
            }
            else
            {
                return;
            }
            // Get our delimiter from our group
            char delim = getDelim();
            // Copy the out files over to the archive
            FileInfo fiTemp = new FileInfo(bralaVo.OUTPUT_DIR + @"\" + "out.general." + guid + ".txt");
            // CopyTo without overwrite throws if the archive already holds a file of that name,
            // and in that case nothing gets moved.
            fiTemp.CopyTo(bralaVo.ARCHIVE_DIR + @"\" + "out.general." + guid + ".txt");
            fiTemp = new FileInfo(bralaVo.OUTPUT_DIR + @"\" + "out.instrument." + guid + ".txt");
            fiTemp.CopyTo(bralaVo.ARCHIVE_DIR + @"\" + "out.instrument." + guid + ".txt");

            // Move the out files into the input folder, and have the runner fetch them up.
            FileInfo fi = new FileInfo(bralaVo.OUTPUT_DIR + @"\" + "out.general." + guid + ".txt");
            // Moved files are renamed from out. to in., so out.general.ab12.txt becomes
            // in.general.ab12.txt in bralaVo.INPUT_DIR.
            fi.MoveTo(bralaVo.INPUT_DIR + @"\" + "in.general." + guid + ".txt");
            fi = new FileInfo(bralaVo.OUTPUT_DIR + @"\" + "out.instrument." + guid + ".txt");
            fi.MoveTo(bralaVo.INPUT_DIR + @"\" + "in.instrument." + guid + ".txt");
            // Sequence and injection files are moved only when they had at least one line, so an
            // empty one stays in the output folder.
            if (sequence.Count > 0)
            {
                fi = new FileInfo(bralaVo.OUTPUT_DIR + @"\" + "out.sequence." + guid + ".txt");
                fi.MoveTo(bralaVo.INPUT_DIR + @"\" + "in.sequence." + guid + ".txt");
            }
            if (injection.Count > 0)
            {
                fi = new FileInfo(bralaVo.OUTPUT_DIR + @"\" + "out.injection." + guid + ".txt");
                fi.MoveTo(bralaVo.INPUT_DIR + @"\" + "in.injection." + guid + ".txt");
            }
            // The sync file is deleted last, so a failure in any earlier step leaves the group to
            // be found again on the next scan.
            File.Delete(bralaVo.OUTPUT_DIR + @"\" + "out.sync." + guid + ".txt");
        }
        #endregion

        #region Screen List Invoked Methods
        public void addToList(string s)
        {
            // A call from another thread is re-invoked on the UI thread, and an exception there is
            // logged rather than passed back to the caller.
            if (InvokeRequired)
            {
                // allows us to invoke this thread via the delegate below.   
                try
                {
                    addToListCallBack del = new addToListCallBack(this.addToList);
                    this.Invoke(del, new object[] { s });
                }
                catch (Exception ex)
                {
                    Gateway.debugError("addToList " + s + ": " + ex.Message);
                }
            }
            else
            {
                // We got here because another thread modified our file list, so we don't continue.                    
                if (pnlImage.Visible)
                    lbRun.Visible = false;
                else
                    tvInfo.Visible = false;

                // While files are processed the grid and image are hidden, and lbRun or tvInfo is
                // hidden as well, depending on whether the image panel is showing.
                dgvRun.Visible = false;
                pbImage.Visible = false;
                string filename;

                //start for version 2.2 
                Regex r = new Regex(@"^\s*$");
                // null is treated like blank input, and a string of only whitespace also matches
                // the pattern, so both trigger the folder scan.
                if (s == null)
                    s = "";
                if (r.Match(s).Success == true)
                {
                    // Do file stuff
                    s = filename = getNextFile();
                    // If this is the case, we don't have a general record in our list to send.
                    if (s == "" && filename == "")
                    {
                        if (pnlImage.Visible)
                            lbRun.Visible = true;
                        else
                            tvInfo.Visible = true;
                        dgvRun.Visible = true;
                        if (!string.IsNullOrEmpty(s))
                        {
                            lbRun.Items.Add("Record update requested for " + s + " but unable to process...");
                            lbRun.Items.Add("Please check LOG folder.");
                        }
                        // Setting SelectedIndex can raise lbRun's SelectedIndexChanged, whose
                        // handler calls addToList again with the selected item's text.
                        lbRun.SelectedIndex = lbRun.Items.Count - 1;
                        return;
                    }
                    else
                    {
                        // The group's out.all name is logged and selected, and that selection can
                        // likewise call back into addToList with this line's text.
                        lbRun.Items.Add("Processing Record for " + s);
                        lbRun.SelectedIndex = lbRun.Items.Count - 1;
                    }
                }
                // end for version 2.2 

                // Given our running list name, let's see if there's a new instrument
                // defined utilizing those newly generated records
                general = new List<string>();
                sequence = new List<string>();
                instrument = new List<string>();
                injection = new List<string>();

                // Removes the out.all prefix and the .txt suffix, so "out.all.ab12.txt" gives
                // "ab12"; any other text passes through with only those substrings removed.
                string guid = s.Replace("out.all.", "");
                guid = guid.Replace(".txt", "");
                // Look for a matching set of grouped records in the LIS folder
                if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.general." + guid + ".txt"))
                {
                    // Get our info grouped from the LIS folder files
                    StreamReader srTemp = new StreamReader(bralaVo.INPUT_DIR + @"\" + "in.general." + guid + ".txt");
                    string temp = srTemp.ReadLine();
                    // Now update our lists to the user knows what's going
                    while (temp != null)
                    {
                        if (temp.Contains(",") == true)
                            temp = temp.Replace(",", "");
                        general.Add(temp); // Existing Field
                        temp = srTemp.ReadLine();
                    }
                    srTemp.Close();
                    // The sequence, instrument and injection files are read only when the general
                    // file exists; instrument lines keep their commas, the others lose them.
                    if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.sequence." + guid + ".txt"))
                    {
                        // Get our info grouped from the LIS folder files
                        srTemp = new StreamReader(bralaVo.INPUT_DIR + @"\" + "in.sequence." + guid + ".txt");
                        temp = srTemp.ReadLine();
                        // Now update our lists to the user knows what's going
                        while (temp != null)
                        {
                            if (temp.Contains(",") == true)
                                temp = temp.Replace(",", "");
                            sequence.Add(temp); // Existing Field
                            temp = srTemp.ReadLine();
                        }
                        srTemp.Close();
                    }
                    if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.instrument." + guid + ".txt"))
                    {
                        // Get our info grouped from the LIS folder files
                        srTemp = new StreamReader(bralaVo.INPUT_DIR + @"\" + "in.instrument." + guid + ".txt");
                        temp = srTemp.ReadLine();
                        // Now update our lists to the user knows what's going
                        while (temp != null)
                        {
                            instrument.Add(temp); // Existing Field
                            temp = srTemp.ReadLine();
                        }
                        srTemp.Close();
                    }
                    if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.injection." + guid + ".txt"))
                    {
                        // Get our info grouped from the LIS folder files
                        srTemp = new StreamReader(bralaVo.INPUT_DIR + @"\" + "in.injection." + guid + ".txt");
                        temp = srTemp.ReadLine();
                        // Now update our lists to the user knows what's going
                        while (temp != null)
                        {
                            if (temp.Contains(",") == true)
                                temp = temp.Replace(",", "");
                            injection.Add(temp); // Existing Field
                            temp = srTemp.ReadLine();
                        }
                        srTemp.Close();
                    }
                }
                // Get our delimiter from our group
                char delim = getDelim();
                // Show our stuff only if we have a general record to display
                if (general.Count > 0)
                {
                    // Only the first general line is shown, together with every instrument line,
                    // through the table that bralaVo.getTable builds.
                    initDataView(bralaVo.getTable(general[0], instrument));
                }
                // Move our general file over to our send directory & delete the file
                if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.general." + guid + ".txt"))
                {
                    FileInfo fi = new FileInfo(bralaVo.INPUT_DIR + @"\" + "in.general." + guid + ".txt");
                    // Each in. file still present is copied to bralaVo.SEND_DIR under the same
                    // name and then deleted; CopyTo throws if the send folder already has that
                    // name, which leaves the input file where it is.
                    fi.CopyTo(bralaVo.SEND_DIR + @"\" + fi.Name);
                    fi.Delete();
                }
                // Move our instrument file over to our send directory & delete the file
                if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.instrument." + guid + ".txt"))
                {
                    FileInfo fi = new FileInfo(bralaVo.INPUT_DIR + @"\" + "in.instrument." + guid + ".txt");
                    fi.CopyTo(bralaVo.SEND_DIR + @"\" + fi.Name);
                    fi.Delete();
                }
                // Move our sequence file over to our send directory & delete the file
                if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.sequence." + guid + ".txt"))
                {
                    FileInfo fi = new FileInfo(bralaVo.INPUT_DIR + @"\" + "in.sequence." + guid + ".txt");
                    fi.CopyTo(bralaVo.SEND_DIR + @"\" + fi.Name);
                    fi.Delete();
                }
                // Move our injection file over to our send directory & delete the file
                if (File.Exists(bralaVo.INPUT_DIR + @"\" + "in.injection." + guid + ".txt"))
                {
                    FileInfo fi = new FileInfo(bralaVo.INPUT_DIR + @"\" + "in.injection." + guid + ".txt");
                    fi.CopyTo(bralaVo.SEND_DIR + @"\" + fi.Name);
                    fi.Delete();
                }
                // Restores the list or tree that was hidden at the start, along with the grid;
                // pbImage stays hidden.
                if (pnlImage.Visible)
                    lbRun.Visible = true;
                else
                    tvInfo.Visible = true;
                dgvRun.Visible = true;
            }
        }
        #endregion
        #region Screen Events
        /// <summary>
        /// Selecting a list line runs addToList with that line's text: blank or whitespace text
        /// scans the folders, and any other text is used as a group name.
        /// </summary>
        private void lbMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Simulate clicking the list item/event
            addToList((string)lbRun.SelectedItem);
        }
        /// <summary>
        /// The selected node's text is passed on in the same way as a list selection.
        /// </summary>
        private void tvInfo_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Simulate clicking the treeview item/event
            addToList(tvInfo.SelectedNode.Text);
        }
        /// <summary>
        /// Clicking the image hides it and brings back the tree when the list is hidden, and the
        /// list otherwise.
        /// </summary>
        private void pbImage_MouseClick(object sender, MouseEventArgs e)
        {
            pbImage.Visible = false;
            if (lbRun.Visible == false)
                tvInfo.Visible = true;
            else
                lbRun.Visible = true;
        }
        #endregion

        #region Screen Helpers
        private delegate void addToListCallBack(string s);
        private delegate void initDataViewCallBack(DataTable dt);
        private delegate void refreshDataViewCallBack(DataTable dt);
        #endregion
        #region DataError                
        /// <summary>
        /// Handling DataError keeps the grid from showing its default error dialog for cells it
        /// cannot display.
        /// </summary>
        private void dgvRun_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;            
        }

        #endregion

        /// <summary>
        /// Swaps each row's Direction between "toSend" and "fromLIS", leaves any other value
        /// unchanged, and then rebinds the grid. It does nothing until initDataView has set bs, and
        /// the table must have a Direction column.
        /// </summary>
        private void tsbDataDirection_Click(object sender, EventArgs e)
        {
            if (bs != null)
            {
                DataTable dt = (DataTable)bs.DataSource;
                foreach (DataRow dr in dt.Rows)
                {
                    if ((string)dr["Direction"] == "toSend")
                    {
                        dr["Direction"] = "fromLIS"; ;
                    }
                    else if ((string)dr["Direction"] == "fromLIS")
                    {
                        dr["Direction"] = "toSend";
                    }
                }
                refreshDataView(dt);
            }
        }

        #region Protected Methods

        /// <summary>
        /// Releases the designer's component container when disposing, then lets the base control
        /// dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer Generated Methods
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucRun));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lbRun = new System.Windows.Forms.ListBox();
            this.scRun = new System.Windows.Forms.SplitContainer();
            this.pnlImage = new System.Windows.Forms.Panel();
            this.btnShowScreen = new System.Windows.Forms.Button();
            this.lblNoImageUpdate = new System.Windows.Forms.Label();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.scInfo = new System.Windows.Forms.SplitContainer();
            this.tvInfo = new System.Windows.Forms.TreeView();
            this.ilInfo = new System.Windows.Forms.ImageList(this.components);
            this.dgvRun = new System.Windows.Forms.DataGridView();
            this.tsData = new System.Windows.Forms.ToolStrip();
            this.tsbDataDirection = new System.Windows.Forms.ToolStripButton();
            this.scRun.Panel1.SuspendLayout();
            this.scRun.Panel2.SuspendLayout();
            this.scRun.SuspendLayout();
            this.pnlImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.scInfo.Panel1.SuspendLayout();
            this.scInfo.Panel2.SuspendLayout();
            this.scInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRun)).BeginInit();
            this.tsData.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbRun
            // 
            this.lbRun.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRun.FormattingEnabled = true;
            this.lbRun.HorizontalScrollbar = true;
            this.lbRun.Location = new System.Drawing.Point(0, 0);
            this.lbRun.Name = "lbRun";
            this.lbRun.Size = new System.Drawing.Size(311, 156);
            this.lbRun.TabIndex = 1;
            this.lbRun.SelectedIndexChanged += new System.EventHandler(this.lbMain_SelectedIndexChanged);
            // 
            // scRun
            // 
            this.scRun.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scRun.Location = new System.Drawing.Point(0, 0);
            this.scRun.Name = "scRun";
            // 
            // scRun.Panel1
            // 
            this.scRun.Panel1.Controls.Add(this.pnlImage);
            // 
            // scRun.Panel2
            // 
            this.scRun.Panel2.Controls.Add(this.scInfo);
            this.scRun.Size = new System.Drawing.Size(995, 568);
            this.scRun.SplitterDistance = 327;
            this.scRun.TabIndex = 2;
            // 
            // pnlImage
            // 
            this.pnlImage.AllowDrop = true;
            this.pnlImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlImage.Controls.Add(this.btnShowScreen);
            this.pnlImage.Controls.Add(this.lblNoImageUpdate);
            this.pnlImage.Controls.Add(this.pbImage);
            this.pnlImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlImage.Location = new System.Drawing.Point(0, 0);
            this.pnlImage.Name = "pnlImage";
            this.pnlImage.Size = new System.Drawing.Size(327, 568);
            this.pnlImage.TabIndex = 0;
            // 
            // btnShowScreen
            // 
            this.btnShowScreen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShowScreen.FlatAppearance.CheckedBackColor = System.Drawing.Color.Orange;
            this.btnShowScreen.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Red;
            this.btnShowScreen.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Orange;            
            this.btnShowScreen.Location = new System.Drawing.Point(0, 538);
            this.btnShowScreen.Name = "btnShowScreen";
            this.btnShowScreen.Size = new System.Drawing.Size(325, 28);
            this.btnShowScreen.TabIndex = 8;
            this.btnShowScreen.Text = "Using inverse pattern";
            this.btnShowScreen.UseVisualStyleBackColor = true;
            this.btnShowScreen.BackColor = System.Drawing.Color.Green;
            // 
            // lblNoImageUpdate
            // 
            this.lblNoImageUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNoImageUpdate.AutoSize = true;
            this.lblNoImageUpdate.Location = new System.Drawing.Point(10, 47);
            this.lblNoImageUpdate.Name = "lblNoImageUpdate";
            this.lblNoImageUpdate.Size = new System.Drawing.Size(240, 13);
            this.lblNoImageUpdate.TabIndex = 9;
            this.lblNoImageUpdate.Text = "Could not find an image to display for this share.";
            // 
            // pbImage
            // 
            this.pbImage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));            
            this.pbImage.Location = new System.Drawing.Point(1, 1);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(325, 566);
            this.pbImage.TabIndex = 6;
            this.pbImage.TabStop = false;
            this.pbImage.Visible = false;
            this.pbImage.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pbImage_MouseClick);
            // 
            // scInfo
            // 
            this.scInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scInfo.Location = new System.Drawing.Point(0, 0);
            this.scInfo.Name = "scInfo";
            this.scInfo.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scInfo.Panel1
            // 
            this.scInfo.Panel1.Controls.Add(this.lbRun);
            this.scInfo.Panel1.Controls.Add(this.tvInfo);
            // 
            // scInfo.Panel2
            // 
            this.scInfo.Panel2.Controls.Add(this.dgvRun);
            this.scInfo.Panel2.Controls.Add(this.tsData);
            this.scInfo.Size = new System.Drawing.Size(664, 568);
            this.scInfo.SplitterDistance = 156;
            this.scInfo.TabIndex = 0;
            // 
            // tvInfo
            // 
            this.tvInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvInfo.FullRowSelect = true;
            this.tvInfo.ImageIndex = 0;
            this.tvInfo.ImageList = this.ilInfo;
            this.tvInfo.Location = new System.Drawing.Point(0, 0);
            this.tvInfo.Name = "tvInfo";
            this.tvInfo.SelectedImageIndex = 0;
            this.tvInfo.Size = new System.Drawing.Size(664, 156);
            this.tvInfo.TabIndex = 2;
            this.tvInfo.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvInfo_AfterSelect);
            // 
            // ilInfo
            // 
            this.ilInfo.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.ilInfo.TransparentColor = System.Drawing.Color.Transparent;
            this.ilInfo.Images.SetKeyName(0, "run.ico");
            // 
            // dgvRun
            // 
            this.dgvRun.AllowUserToAddRows = false;
            this.dgvRun.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            this.dgvRun.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvRun.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvRun.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRun.Enabled = false;
            this.dgvRun.EnableHeadersVisualStyles = false;
            this.dgvRun.Location = new System.Drawing.Point(0, 0);
            this.dgvRun.Margin = new System.Windows.Forms.Padding(0);
            this.dgvRun.Name = "dgvRun";
            this.dgvRun.ReadOnly = true;
            this.dgvRun.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.dgvRun.Size = new System.Drawing.Size(662, 384);
            this.dgvRun.TabIndex = 3;
            this.dgvRun.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvRun_DataError);
            // 
            // tsData
            // 
            this.tsData.AutoSize = false;
            this.tsData.Dock = System.Windows.Forms.DockStyle.Top;
            this.tsData.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbDataDirection});
            this.tsData.Location = new System.Drawing.Point(0, 0);
            this.tsData.Name = "tsData";
            this.tsData.Size = new System.Drawing.Size(662, 25);
            this.tsData.TabIndex = 4;
            this.tsData.Visible = false;
            // 
            // tsbDataDirection
            // 
            this.tsbDataDirection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDataDirection.Name = "tsbDataDirection";
            this.tsbDataDirection.Size = new System.Drawing.Size(33, 22);
            this.tsbDataDirection.Text = "Type";
            this.tsbDataDirection.Click += new System.EventHandler(this.tsbDataDirection_Click);
            // 
            // ucRun
            // 
            this.Controls.Add(this.scRun);
            this.Name = "ucRun";
            this.Size = new System.Drawing.Size(995, 568);
            this.scRun.Panel1.ResumeLayout(false);
            this.scRun.Panel2.ResumeLayout(false);
            this.scRun.ResumeLayout(false);
            this.pnlImage.ResumeLayout(false);
            this.pnlImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.scInfo.Panel1.ResumeLayout(false);
            this.scInfo.Panel2.ResumeLayout(false);
            this.scInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRun)).EndInit();
            this.tsData.ResumeLayout(false);
            this.tsData.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region Component Designer Variables
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lbRun;
        private System.Windows.Forms.SplitContainer scRun;
        private System.Windows.Forms.Panel pnlImage;
        private System.Windows.Forms.PictureBox pbImage;
        private System.Windows.Forms.SplitContainer scInfo;
        private System.Windows.Forms.TreeView tvInfo;
        private System.Windows.Forms.ImageList ilInfo;
        private System.Windows.Forms.DataGridView dgvRun;
        private System.Windows.Forms.ToolStrip tsData;
        private System.Windows.Forms.ToolStripButton tsbDataDirection;
        public System.Windows.Forms.Label lblNoImageUpdate;
        private System.Windows.Forms.Button btnShowScreen;
        #endregion

        #endregion
    }
}
