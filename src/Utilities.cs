using System;
using System.IO;
using System.Xml;

namespace bralaVo
{
    public static class Utilities
    {
        public static void addValue(ref XmlDocument xd, ref XmlNode xnMain, string item, string value)
        {
            XmlNode xn = xd.CreateElement(item);
            xn.InnerText = value;
            xnMain.AppendChild(xn);
        }
        /// <summary>
        /// The text of the child element named item, or def when there is none.
        /// </summary>
        public static string getString(XmlNode pxn, string item, string def)
        {
            XmlNode xn = pxn == null ? null : pxn[item];
            return xn == null ? def : xn.InnerText;
        }
        public static long getElapsedMilliseconds(DateTime from, DateTime to)
        {
            return (long)(to - from).TotalMilliseconds;
        }
        /// <summary>
        /// Appends one line for a handled file to the journal: time, id, accepted or all, and its data
        /// (text on one line, bytes as Base64). A failure is logged, not thrown.
        /// </summary>
        public static void journal(string journalPath, string id, object data, ref Logger log, bool accepted)
        {
            byte[] bytes = data as byte[];
            string text = bytes != null ? Convert.ToBase64String(bytes) : Convert.ToString(data).Replace("\r", "").Replace("\n", " ");
            try
            {
                File.AppendAllText(journalPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + id + "\t" + (accepted ? "accepted" : "all") + "\t" + text + Environment.NewLine);
            }
            catch (Exception e)
            {
                log.addError("journal " + journalPath + ": " + e.Message);
            }
        }
    }
}
