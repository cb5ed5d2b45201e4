/*
 * Holds the data model unpacked from a device message as a list of numbered string items, plus a
 * set of record fields. fromByteArray decodes the bytes that piComMessage.getDataBubble passes it.
 * After two leading bytes, each item is a length byte, an ID byte and that many ASCII value bytes,
 * the reverse of the ID-then-length order used by piComMessage properties. Lookups go by ID and
 * take the first match, and the numeric getters parse the string, giving 0 when the item is absent
 * or empty. piDataBubbleItem is the ID-value pair, and piDataBubbleOO carries four string fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace bralaVo
{
    /* dataBubble encapsulates the data model for a piTK runtime instance.  Currently defined
        * as a set of item id-value pairs.
     */
    public class piDataBubble
    {
        /// <summary>
        /// Each fromByteArray call replaces this with a new list, so items never build up across
        /// calls.
        /// </summary>
        public List<piDataBubbleItem> items;

        #region Record
        // one row of the Database screen's tables: the DB_ and DB_O_ columns
        public string AssetID;
        public string WONumber;
        public string WOActionCode;
        public string WOActionDescription;
        public string WOActionR1;
        public string WOActionR2;
        public string WOStatus;
        public string User;
        public string Location;
        public string Device;
        public string Mode;
        public DateTime TimeStart;
        public DateTime TimeEnd;
        public TimeSpan TimeTotal;
        public int Sync;
        public int index;
        /// <summary>
        /// Created along with the bubble, so it is not null unless reassigned.
        /// </summary>
        public piDataBubbleOO OO = new piDataBubbleOO();
        #endregion

        /// <summary>
        /// length caps how many bytes are read even when b is longer. E.g. b = 00 00 03 07 61 62 63
        /// with length 7 gives one item, ID 7 with value "abc". A null b leaves an empty list. An
        /// item running past the end of b stops the decode and keeps the items read so far.
        /// </summary>
        public void fromByteArray(byte[] b, ushort length)
        {
            items = new List<piDataBubbleItem>();
            if (b == null) return;

            int limit = Math.Min(length, b.Length);
            // The first two bytes are not items and are skipped.
            int byteOffs = 2;
            while (byteOffs < limit)
            {
                // Both the length byte and the ID byte must lie inside b.
                if (byteOffs + 1 >= b.Length) break;
                int len = b[byteOffs];
                int id = b[byteOffs + 1];
                if (len > b.Length - (byteOffs + 2)) break;
                byte[] value = new byte[len];
                System.Array.Copy(b, byteOffs + 2, value, 0, len);
                string enc = System.Text.Encoding.ASCII.GetString(value);
                items.Add(new piDataBubbleItem(id, enc));
                byteOffs +=2 + len;
            }
        }

        /// <summary>
        /// The first item with the ID wins. A missing ID gives "" rather than null, which the
        /// numeric getters rely on.
        /// </summary>
        public string getItemValString(int id)
        {
            foreach (piDataBubbleItem pdbi in items)
            {
                if (pdbi.id == id) return pdbi.value;
            }
            return "";
        }

        /// <summary>
        /// Absent or empty gives 0. Text that is not a number throws FormatException, and a number
        /// out of range throws OverflowException from Convert.
        /// </summary>
        public UInt64 getItemValUInt64(int id)
        {
            string sval = getItemValString(id);
            if (sval.Length == 0) return 0;
            return Convert.ToUInt64(sval);
        }

        /// <summary>
        /// Same rules as the other getters, e.g. "40000" is out of range for Int16 and throws.
        /// </summary>
        public short getItemValInt16(int id)
        {
            string sval = getItemValString(id);
            if (sval.Length == 0) return 0;
            return Convert.ToInt16(sval);
        }

        public Int32 getItemValInt32(int id)
        {
            string sval = getItemValString(id);
            if (sval.Length == 0) return 0;
            return Convert.ToInt32(sval);
        }

        public Int64 getItemValInt64(int id)
        {
            string sval = getItemValString(id);
            if (sval.Length == 0) return 0;
            return Convert.ToInt64(sval);
        }

        public piDataBubble()
        {
            items = new List<piDataBubbleItem>();
            return;
        }
    }

    public class piDataBubbleOO
    {
        public string WOStatus;
        public string User;
        public string Location;
        public string Mode;
    }

    public class piDataBubbleItem
    {
        public int id;
        public string value;

        public piDataBubbleItem()
        {
            return;
        }

        public piDataBubbleItem(int _id, string _value)
        {
            id = _id;
            value = _value;
        }
    }
}
