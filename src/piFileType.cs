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

using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

namespace bralaVo {
    /////////////////////////////////////////////////
    // base class

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class piFileType : piBaseObject {


        /// <summary>
        /// The two names getAllTypes returns; they are separate from the fType values TEXT and
        /// BINARY.
        /// </summary>
        public const string FILE_TYPE_ALL = "All";
        public const string FILE_TYPE_FILTERED = "Filtered";

        /// <summary>
        /// How a cache directory reads its files; compared by instance, so parse names with Parse.
        /// </summary>
        public static readonly piFileType TEXT = new piFileType { fType = "TEXT" };
        public static readonly piFileType BINARY = new piFileType { fType = "BINARY" };
        /// <summary>
        /// Parse returns the shared instances, so a parsed value compares equal by reference to
        /// TEXT or BINARY. Matching is exact and case-sensitive, and any other name, null included,
        /// throws ArgumentException.
        /// </summary>
        public static piFileType Parse(string name) {
            if (name == BINARY.fType) return BINARY;
            if (name == TEXT.fType) return TEXT;
            throw new ArgumentException("Not a piFileType: " + name);
        }

        //-----------------
        [Browsable(false)]
        public string fType {
            get { return _fType; }
            set { _fType = value; }
        }

        /// <summary>
        /// ITEM_FILE_EXT_FILTER names the wrapper element, and ITEM_FILE_TYPE names the child that
        /// holds fType.
        /// </summary>
        public const string ITEM_FILE_TYPE = "fType";
        public const string ITEM_FILE_EXT_FILTER = "fileExtFilter";
        string _fType;
        //-----------------


        //-------
        public override string ToString() {
            // Returns null for an instance whose fType was never set.
            return fType;
        }


        //-------
        // return an array of the names, with the current one selected
        public static string[] getAllTypes() {

            // Builds a new two-element array on each call, always All then Filtered.
            string[] names = new string[2];
            names[0] = FILE_TYPE_ALL;
            names[1] = FILE_TYPE_FILTERED;
            return names;
        }


        //-------------
        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain) {

            // Writes a fileExtFilter element holding one fType child under xnMain, the shape
            // FromXML reads back.
            XmlNode xnFilter = xd.CreateElement(ITEM_FILE_EXT_FILTER);

            xnFilter.appendChild(ref xd, ITEM_FILE_TYPE, fType);

            xnMain.AppendChild(xnFilter);
        }

        //----------
        public override void FromXML(XmlNode pxn) {

            // Only a node named fileExtFilter is read; its last fType child wins and other
            // children are skipped.
            if (pxn != null) {

                switch (pxn.Name) {

                    case ITEM_FILE_EXT_FILTER: {

                            foreach (XmlNode xn in pxn.ChildNodes) {

                                switch (xn.Name) {

                                    case ITEM_FILE_TYPE:    fType = xn.InnerText;    break;
                                }
                            }

                        }   break;
                }
            }
        }


        //---------------
        // filter the file list coards
        public virtual void filter(ref String[] files) {
            
        }


    }
}
