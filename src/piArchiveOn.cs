/*
 * An archive setting that is on, with a schedule added. It holds a When value from getAllWhens and
 * a Time encoded as hours times 100 plus minutes, and the property grid edits them through
 * whenConverter and timeConverter. ToXML writes the base elements, then When and time, and FromXML
 * reads them back in the same way.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml;

namespace bralaVo
{
    public class piArchiveOn : piArchive
    {
        public const String ITEM_TIME_NAME = "Time";
        public const String ITEM_WHEN = "When";
        public string _when;

        [DisplayName("When")]
        [TypeConverter(typeof(whenConverter))]
        public string when
        {
            get { return _when; }
            set { _when = value; }
        }
        public const String ITEM_TIME = "time";
        public int _time;

        [DisplayName("Time")]
        [TypeConverter(typeof(timeConverter))]
        public int time
        {
            get { return _time; }
            set { _time = value; }
        }
        public piArchiveOn() : base(true)
        {
            // New schedules start as Daily, and time stays 0, which is 0:00.
            _when = WHEN_DAILY;
        }

        public override string ToString()
        {
            // Splits the encoded time, so 1430 gives 14 and 30 and the text reads "Daily : 14:30";
            // the minutes are padded to two digits but the hours are not.
            return _when + " : " + _time / 100 + ":" + (_time - (_time / 100) * 100).ToString("00");
        }


        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            //save this record to XML
            base.ToXML(ref xd, ref xnMain);

            //when
            XmlNode xn = this.AddItem(ref xd, ref xnMain, ITEM_WHEN, when);
            //time
            xn = this.AddItem(ref xd, ref xnMain, ITEM_TIME, time);
        }

        public override void FromXML(XmlNode pxn)
        {
            if (pxn == null)
                return;
            try
            {
                //load this record from XML
                base.FromXML(pxn);

                //get the stuff from the XML node            
                XmlNode xn = pxn.SelectSingleNode(ITEM_WHEN);
                if (xn != null)
                    when = xn.InnerText;

                xn = pxn.SelectSingleNode(ITEM_TIME);
                if (xn != null)
                    time = int.Parse(xn.InnerText);
            }
            catch (Exception) { }
        }
    }
}
