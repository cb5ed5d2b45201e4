using System;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// Wraps a folder of received data files, one file per saveDataFile call.
    /// </summary>
    public class piCacheFiles
    {
        piFileType fileType;
        private string _path;

        public string path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// The path is not checked here; the files and count properties throw if the folder does
        /// not exist.
        /// </summary>
        public piCacheFiles(string path, piFileType fileType = null)
        {
            _path = path;
            this.fileType = fileType;
        }

        public bool exists
        {
            get { return Directory.Exists(_path); }
        }

        public string[] files
        {
            get { return Directory.GetFiles(_path); }
        }

        public int count
        {
            get { return Directory.GetFiles(_path).Length; }
        }

        //save the data in the cache folder
        public void saveDataFile(byte[] data, string id)
        {
            //save the data into the cache folder
            if (_path.Length > 0)
                File.WriteAllBytes(_path + "\\" + DateTime.Now.Ticks.ToString("00000000000000000") + "_" + id + ".bin", data);

        }

        public string oldestFilename
        {
            get
            {
                if (!exists)
                    return "";
                string[] all = Directory.GetFiles(_path);
                if (all.Length == 0)
                    return "";
                // The earliest tick prefix sorts first, which works only while all names share the
                // same padded width.
                Array.Sort(all, StringComparer.OrdinalIgnoreCase);
                return all[0];
            }
        }
        public bool extractInputFile(String fname)
        {
            return false;
        }

        #region Locked file
        public const string EXT_ID = ".id";
        public const string EXT_PENDING = ".pending";
        public const string EXT_RESULT = ".result";
        public const string DIR_OUTPUT = "output";

        /// <summary>
        /// A file of the folder, taken by name; its stream holds the lock (others may read, not write).
        /// </summary>
        public class piCacheFileActive
        {
            public FileInfo file;
            public string name;
            public FileStream stream;
        }
        piCacheFileActive locked = null;

        public piCacheFiles(string path, bool binary)
            : this(path, binary ? piFileType.BINARY : piFileType.TEXT)
        {
        }
        public string directory
        {
            get { return _path; }
        }
        public string getOutputDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(_path, DIR_OUTPUT)).FullName;
        }
        string fullName(string name)
        {
            return Path.Combine(_path, name);
        }
        static string idOf(string name)
        {
            return name.Substring(0, name.Length - EXT_ID.Length);
        }
        /// <summary>
        /// The file name (with ".id" added when missing) if it is there and nobody is writing it, else null.
        /// </summary>
        public piCacheFileActive getFirstLocked(string name)
        {
            if (!name.EndsWith(EXT_ID))
                name += EXT_ID;
            FileInfo fi = new FileInfo(fullName(name));
            if (!fi.Exists)
                return null;
            try
            {
                using (fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete)) { }
            }
            catch (IOException)
            {
                return null;
            }
            return new piCacheFileActive { file = fi, name = name };
        }
        /// <summary>
        /// Locks the named ".id" file and gives its id; false if it is missing or being written.
        /// </summary>
        public bool LockedFirst(string name, out string id)
        {
            releaseLockedFirst();
            id = "";
            piCacheFileActive fa = getFirstLocked(name);
            if (fa == null)
                return false;
            try
            {
                fa.stream = fa.file.Open(FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            }
            catch (IOException)
            {
                return false;
            }
            locked = fa;
            id = idOf(fa.name);
            return true;
        }
        /// <summary>
        /// While a file is locked its id is given ("" once it is deleted); otherwise the oldest ".id"
        /// file is locked ("" when there is none). False when that lock cannot be taken.
        /// </summary>
        public bool LockedFirst(out string id)
        {
            id = "";
            if (locked != null)
            {
                if (File.Exists(locked.file.FullName))
                    id = idOf(locked.name);
                return true;
            }
            if (!exists)
                return true;
            FileInfo first = new DirectoryInfo(_path).GetFiles("*" + EXT_ID).OrderBy(f => f.CreationTimeUtc).ThenBy(f => f.Name).FirstOrDefault();
            if (first == null)
                return true;
            return LockedFirst(first.Name, out id);
        }
        public void releaseLockedFirst()
        {
            if (locked != null && locked.stream != null)
                locked.stream.Close();
            locked = null;
        }
        /// <summary>
        /// The file's text, or its bytes when binary; null if it cannot be read.
        /// </summary>
        public object ReadJSON(string id, bool binary)
        {
            string fn = fullName(id + EXT_ID);
            try
            {
                if (binary)
                    return File.ReadAllBytes(fn);
                return File.ReadAllText(fn);
            }
            catch (IOException)
            {
                return null;
            }
        }
        /// <summary>
        /// Deletes a file of the folder, first dropping the lock if it is the locked one (the lock
        /// itself stays taken until released, so LockedFirst gives "").
        /// </summary>
        public bool fileDelete(string name)
        {
            if (locked != null && locked.name == name && locked.stream != null)
            {
                locked.stream.Close();
                locked.stream = null;
            }
            try
            {
                File.Delete(fullName(name));
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return !File.Exists(fullName(name));
        }
        #endregion

        #region Pending and results
        /// <summary>
        /// The oldest ".id" file is moved to a ".pending" copy of the same name for the other side to
        /// take; false while a copy is still pending or when there is nothing to send.
        /// </summary>
        public bool copyPending()
        {
            if (!exists || PendingLockCheck())
                return false;
            string id;
            if (!LockedFirst(out id) || id == "")
            {
                releaseLockedFirst();
                return false;
            }
            releaseLockedFirst();
            File.Copy(fullName(id + EXT_ID), fullName(id + EXT_PENDING));
            File.Delete(fullName(id + EXT_ID));
            return true;
        }
        /// <summary>
        /// True while a pending copy is still in the folder.
        /// </summary>
        public bool PendingLockCheck()
        {
            return exists && Directory.GetFiles(_path, "*" + EXT_PENDING).Length > 0;
        }
        public void clearPending()
        {
            deleteAll(EXT_PENDING);
        }
        public void clearResults()
        {
            deleteAll(EXT_RESULT);
        }
        void deleteAll(string ext)
        {
            if (exists)
                foreach (string fn in Directory.GetFiles(_path, "*" + ext))
                    File.Delete(fn);
        }
        string resultsFirst()
        {
            if (!exists)
                return null;
            string[] all = Directory.GetFiles(_path, "*" + EXT_RESULT);
            Array.Sort(all, StringComparer.OrdinalIgnoreCase);
            return all.Length > 0 ? all[0] : null;
        }
        public bool resultsExist()
        {
            return resultsFirst() != null;
        }
        /// <summary>
        /// The number written in the first result file; 0 when there is none or it holds no number.
        /// </summary>
        public int ResultsFirstInt()
        {
            string fn = resultsFirst();
            int result;
            if (fn == null || !int.TryParse(File.ReadAllText(fn).Trim(), out result))
                return 0;
            return result;
        }
        public void ResultsDeleteFirst()
        {
            string fn = resultsFirst();
            if (fn != null)
                File.Delete(fn);
        }
        #endregion
    }
}
