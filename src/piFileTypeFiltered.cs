/*
 <item>
    <type>filtered</type>
	<files>
	       <item>.lst</item>
           <item>.xml</item>
	</files>
</item>
 
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

namespace bralaVo {
    public class piFileTypeFiltered : piFileType {


        /////////////////////////////////////////////////
        // filterLst

        public const string ITEM_FILTER_LIST = "filterList";
        /// <summary>
        /// Holds file-name suffixes such as ".lst"; ToXML and filter iterate it, so it must be
        /// non-null before either is called.
        /// </summary>
        string[] _filterList;


        [DisplayName("Filter List")]
        public string[] filterList { 
            get {
                return _filterList;
            }
            set{
                _filterList = value;
            }
        }

        /// <summary>
        /// Joins values into one string that Split breaks apart again; a suffix containing this
        /// text would be cut in two.
        /// </summary>
        public const string DELIMITER = "~pi~";
        


        ////////////////////////////////////////
        public piFileTypeFiltered() {
        
        }

        //-------------
        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain) {

            // Writes an item element holding an fType of Filtered and a files element with one
            // item per suffix, the shape FromXML reads.
            XmlNode xnItem = xd.CreateElement("item");

            xnItem.appendChild(ref xd, ITEM_FILE_TYPE, piFileType.FILE_TYPE_FILTERED);

            XmlNode xnFiles = xd.CreateElement("files");

            foreach(String s in filterList)
                xnFiles.appendChild(ref xd, "item", s);

            xnItem.AppendChild( xnFiles);
            xnMain.AppendChild(xnItem);
        }

        //----------
        public override void FromXML(XmlNode pxn) {

            String s = "";

            if (pxn != null) {

                switch (pxn.Name) {

                    // ToXML writes the element as "item" with its suffixes under "files".
                    case "item": {

                            // Needs a files child; pxn["files"] returns null without one, and
                            // ChildNodes then throws NullReferenceException.
                            foreach (XmlNode xn in pxn["files"].ChildNodes) {

                                switch (xn.Name) {

                                    case "item":    s += xn.InnerText + DELIMITER;    break;
                                }
                            }

                            // RemoveEmptyEntries drops empty suffixes, and with no item children
                            // the list becomes an empty array rather than null.
                            _filterList = s.Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);

                        }   break;
                }
            }
        }

        //-----------
        // filter the file list coards
        public override void filter(ref String[] files) {

            String hold = "";
            // Keeps each file whose name ends with any suffix, in input order; a file that matches
            // two suffixes is added twice. For {"a.lst", "b.txt"} with filter {".lst"}, files
            // becomes {"a.lst"}.
            foreach (String s in files) {

                foreach (String f in filterList) {

                    if (s.EndsWith(f))                        // this is it!
                        hold += s + DELIMITER;
                }
            }

            // With no matches, hold is empty and the caller's array is replaced by an empty one.
            files = hold.Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
