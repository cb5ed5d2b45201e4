/*
 * Holds a device's base archive setting as a type string, either ARCHIVE_TYPE_ON or
 * ARCHIVE_TYPE_OFF, and writes it as an archiveType element after the inherited Name element. The
 * static lists feed the property-grid editors and converters: getAllStates gives the On/Off
 * drop-down, getAllWhens the schedule choices, and getAllTimes the time choices.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml;

namespace bralaVo
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class piArchive : piBaseObject
    {
        public const string WHEN_DAILY = "Daily";
        public const string WHEN_WEEKLY = "Weekly";
        public const string ARCHIVE_TYPE_ON = "archiveOn";
        public const string ARCHIVE_TYPE_OFF = "archiveOff";
        public const string ITEM_ARCHIVE_TYPE = "archiveType";
        private string _type;

        [Browsable(false)]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }

        public static piArchive NO_ARCHIVE = new piArchiveOff();

        public piArchive(bool on)
        {
            // Name and type get the same string, so the Name element written by the base ToXML
            // matches the type.
            Name = type = on ? ARCHIVE_TYPE_ON : ARCHIVE_TYPE_OFF;
        }

        public override string ToString()
        {
            return type == ARCHIVE_TYPE_ON ? "On" : "Off";
        }

        public static string[] getAllStates()
        {
            return new string[] { "On", "Off" };
        }

        public static int[] getAllTimes()
        {
            // Times are hours times 100 plus minutes, in half-hour steps, so 130 is 1:30 and 2330
            // is 23:30, the form piArchiveOn.ToString splits apart.
            return new int[] {0,30,100,130,200,230,300,330,400,430,500,530,600,630,
                                700,730,800,830,900,930,1000,1030,1100,1130,1200,1230,1300,1330,1400,1430,1500,1530,
                                1600,1630,1700,1730,1800,1830,1900,1930,2000,2030,2100,2130,2200,2230,2300,2330};
        }

        public static string[] getAllWhens()
        {
            return new string[] { WHEN_DAILY, WHEN_WEEKLY };
        }
        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            base.ToXML(ref xd, ref xnMain);

            XmlNode xn = this.AddItem(ref xd, ref xnMain, ITEM_ARCHIVE_TYPE, type);
        }
        public override void FromXML(XmlNode pxn)
        {
            if (pxn == null)
                return;

            base.FromXML(pxn);
            // A missing archiveType element leaves the type that the constructor set.
            XmlNode xn = pxn.SelectSingleNode(ITEM_ARCHIVE_TYPE);
            if (xn != null)
                type = xn.InnerText;
        }
    }
}
