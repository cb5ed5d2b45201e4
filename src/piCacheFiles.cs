using System;
using System.Drawing.Design;
using System.IO;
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
    }
}
