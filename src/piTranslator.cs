/*
 * Describes how a field is cut out of a text line. gwTranslatorDelimited splits the line at one or
 * more delimiter strings and takes the token at an index, while gwTranslatorFixed takes a run of
 * characters from a start index. createTranslator builds the subclass for a type string, each
 * subclass writes and reads its settings as XML child elements, and getToken applies those
 * settings to a line. piTranslator entries, which the gateway keeps, pair an id with a name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Win32;

namespace bralaVo
{
    #region Translators
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class gwTranslator : piBaseXML
    {
        /// <summary>
        /// The two type strings that createTranslator accepts and getAllTypes returns.
        /// </summary>
        public const string TRANSLATOR_TYPE_DELIMITED = "Delimited";
        public const string TRANSLATOR_TYPE_FIXED = "Fixed";

        public const string ITEM_TRANSLATOR_TYPE = "type";

        private string _type;

        #region Properties
        /// <summary>
        /// Each subclass overrides this with its own constant.
        /// </summary>
        [Browsable(false)]
        public virtual string type { get { return _type; } }
        #endregion
        #region Type Methods
        /// <summary>
        /// Returns both type strings in a new array, Delimited first.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public static string[] getAllTypes()
        {
            string[] types = new string[2];
            types[0] = TRANSLATOR_TYPE_DELIMITED;
            types[1] = TRANSLATOR_TYPE_FIXED;
            return types;
        }
        #endregion Type Methods
        #region XML Methods
        /// <summary>
        /// Adds nothing to piBaseXML's output; each subclass appends its own elements after calling
        /// this.
        /// </summary>
        public override void toXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            base.toXML(ref xd, ref xnMain);
        }
        public override void fromXML(XmlNode pxn)
        {
            base.fromXML(pxn);
        }
        #endregion Overridden Toxml And FromXML Methods
        /// <summary>
        /// Exact, case-sensitive match: any other string, including null, returns null, so callers
        /// must check the result.
        /// </summary>
        public gwTranslator createTranslator(string type)
        {
            gwTranslator gwt = null;
            if (type == TRANSLATOR_TYPE_DELIMITED)
            {
                gwt = new gwTranslatorDelimited();
            }
            else if (type == TRANSLATOR_TYPE_FIXED)
            {
                gwt = new gwTranslatorFixed();
            }
            return gwt;
        }
        /// <summary>
        /// The base version returns the stored type string rather than a token; the subclasses
        /// replace it.
        /// </summary>
        public virtual string getToken(string data)
        {
            return _type;
        }
        #region Constructor and Destructor
        public gwTranslator()
            : base(null)
        {
        }
        #endregion
    }
    #endregion Article
    public class gwTranslatorDelimited : gwTranslator
    {
        /// <summary>
        /// Default delimiter, put in place whenever the list is set to null.
        /// </summary>
        public const string PI_DELIMITER = "#pi#";

        public const string ITEM_DELIMITER = "delimiter";
        public const string ITEM_ITEM_INDEX = "itemIndex";  

        /// <summary>
        /// Never null after construction, because the setter replaces null with a one-entry list.
        /// </summary>
        private BindingList<string> _delimiter; 
        private int _index;

        #region Properties
        [Browsable(false)]
        public override string type { get { return TRANSLATOR_TYPE_DELIMITED; } }
        #region Delimiter Properties (Set/Reset)
        [Category("Translator")]
        [DisplayName("Delimiter")]
        public BindingList<string> delimiter
        {
            get
            {
                return _delimiter;
            }
            // Assigning null resets the list to PI_DELIMITER alone; any other list, even an empty
            // one, is kept as given.
            set
            {
                _delimiter = value;
                if (_delimiter == null)
                {
                    _delimiter = new BindingList<string>();
                    _delimiter.Add(PI_DELIMITER);
                }
            }
        }
        #endregion
        [DisplayName("Item index")]
        [Category("Translator")]
        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        #endregion
        #region Overridden Methods
        public override string ToString()
        {
            return TRANSLATOR_TYPE_DELIMITED;
        }
        #endregion
        #region XML Methods
        public override void toXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            base.toXML(ref xd, ref xnMain);
            
            if (xnMain != null)
            {
                XmlNode xnRec;
                const string VALUE_DELIM = ",";

                // Create a node for our delimiters
                xnRec = xnMain.OwnerDocument.CreateNode(XmlNodeType.Element, ITEM_DELIMITER, null);
                // Entries are stored comma-joined, so "#pi#" and ";" become "#pi#,;", and fromXML
                // splits them again at every comma.
                xnRec.InnerText = string.Join(VALUE_DELIM, _delimiter);
                xnMain.AppendChild(xnRec);

                // Create a node for our item index
                xnRec = xnMain.OwnerDocument.CreateNode(XmlNodeType.Element, ITEM_ITEM_INDEX, null);
                xnRec.InnerText = index.ToString();
                xnMain.AppendChild(xnRec);
           
            }
        }
        public override void fromXML(XmlNode pxn)
        {
            base.fromXML(pxn);
            if (pxn != null)
            {
                foreach (XmlNode xn in pxn.ChildNodes)
                {
                    switch (xn.Name)
                    {
                        case ITEM_DELIMITER:
                            // Because a non-null list passes through the setter unchanged, this
                            // empty list receives only the entries read from XML.
                            delimiter = new BindingList<string>();
                            // 0x002C is the comma, matching the VALUE_DELIM that toXML uses.
                            char[] cTemp = new char[1]{(char)0x002C};
                            // The whole text is trimmed before splitting, so spaces at its ends
                            // are dropped, and empty text yields one empty entry.
                            string[] temp = xn.InnerText.Trim().Split(cTemp);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                delimiter.Add(temp[i]);
                            }
                            break;
                        case ITEM_ITEM_INDEX:
                            // int.Parse throws on text that is not a whole number.
                            index = int.Parse(xn.InnerText);
                            break;
                    }
                }
            }
        }
        #endregion Overridden Toxml And FromXML Methods
        #region Other Functions
        public override string getToken(string data)
        {            
            // Every delimiter in the list splits the trimmed line, and empty tokens are kept:
            // "a#pi##pi#c" gives a, "" and c, so index 1 returns an empty string.
            string[] tokens = data.Trim().Split(new List<string>(_delimiter).ToArray(), StringSplitOptions.None);
            // An index past the last token returns an empty string.
            if (tokens.Length > _index)
            {
                return tokens[_index];
            }
            return "";
        }
        #endregion
        public gwTranslatorDelimited() 
            : base()
        {
            delimiter = null;   // the setter makes the default list, PI_DELIMITER
        }
    }
    public class gwTranslatorFixed : gwTranslator
    {
        public const string ITEM_FIRST_CHARACTER_INDEX = "startCharacterIndex";
        public const string ITEM_ITEM_LENGTH = "itemLength";
        /// <summary>
        /// Zero-based start position of the field within the line.
        /// </summary>
        private int _index;        
        /// <summary>
        /// Largest number of characters taken; fewer are returned when the line ends first.
        /// </summary>
        private int _itemLength;

        #region Properties
        [Browsable(false)]
        public override string type { get { return TRANSLATOR_TYPE_FIXED; } }
        [DisplayName("Start character index")]
        [Category("Translator")]
        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        [DisplayName("Item length")]
        [Category("Translator")]
        public int itemLength
        {
            get
            {
                return _itemLength;
            }
            set
            {
                _itemLength = value;
            }
        }
        #endregion
        #region Overridden Methods
        public override string ToString()
        {
            return TRANSLATOR_TYPE_FIXED;
        }
        #endregion
        #region XML Methods
        public override void toXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            base.toXML(ref xd, ref xnMain);
            
            if (xnMain != null)
            {
                XmlNode xnRec;

                // Create a node for our start character index
                xnRec = xnMain.OwnerDocument.CreateNode(XmlNodeType.Element, ITEM_FIRST_CHARACTER_INDEX, null);
                // Written as startCharacterIndex, the element that fromXML reads back into index.
                xnRec.InnerText = index.ToString();
                xnMain.AppendChild(xnRec);

                // Create a node for our item length
                xnRec = xnMain.OwnerDocument.CreateNode(XmlNodeType.Element, ITEM_ITEM_LENGTH, null);
                xnRec.InnerText = itemLength.ToString();
                xnMain.AppendChild(xnRec);

            }
        }
        public override void fromXML(XmlNode pxn)
        {
            base.fromXML(pxn);
            if (pxn != null)
            {
                foreach (XmlNode xn in pxn.ChildNodes)
                {
                    switch (xn.Name)
                    {
                        case ITEM_FIRST_CHARACTER_INDEX:
                            index = int.Parse(xn.InnerText);
                            break;
                        case ITEM_ITEM_LENGTH:
                            itemLength = int.Parse(xn.InnerText);
                            break;
                    }
                }
            }
        }
        #endregion Overridden Toxml And FromXML Methods
        #region Other Functions
        public override string getToken(string data)
        {
            // the itemLength characters from the start index, or what the line has of them
            if (data.Length > _index)
            {
                // Example: "ABCDEFG" with start 2 and length 3 gives "CDE", with length 10 it
                // gives "CDEFG", and a start of 7 or more gives an empty string.
                return data.Substring(_index, Math.Min(_itemLength, data.Length - _index));
            }
            return "";
        }
        #endregion
        #region Constructor and Destructor
        public gwTranslatorFixed() 
            : base()
        {
        }
        #endregion
    }

    #region Translator
    public class piTranslator : piBaseXML
    {
        #region Constructor and Destructor
        /// <summary>
        /// Sentinel with id -1 standing for no translator.
        /// </summary>
        public static piTranslator NO_TRANSLATOR = new piTranslator() { id = -1 };

        public piTranslator()
            : base(null)
        {
        }

        /// <summary>
        /// The translator with this id, named from the gateway's translators.
        /// </summary>
        public piTranslator(int id)
            : base(null)
        {
            this.id = id;
            // The name is looked up in the gateway's translator collection at construction and is
            // not refreshed afterwards.
            name = bralaVo.pGateway.translators.nameFromID(id);
        }
        #endregion
    }

    public class piTranslatorCollection : piBaseXMLCollection
    {
        #region Overridden Abstract Methods from piBaseXMLCollection
        [Browsable(false)]
        public override string objectType { get { return "translator"; } }
        public override piBaseXML createObject()
        {
            return new piTranslator();
        }
        #endregion
        #region Constructor and Destructor
        public piTranslatorCollection() 
        {
        }
        #endregion
    }
    #endregion Templates
}
