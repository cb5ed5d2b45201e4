/*
 * A list of piBaseXML with linear lookups by id and by name that return the first match and skip
 * null entries. nameFromID and idFromName fall back to "" and -1 when nothing matches.
 * createObject and objectType are virtual hooks that give a plain piBaseXML and "", and
 * getAllNames collects the names, sorted if asked.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace bralaVo
{
    public class piBaseXMLCollection : List<piBaseXML>
    {
        public virtual piBaseXML fromID(int id)
        {
            foreach (piBaseXML itm in this)
                if (itm != null && itm.id == id)
                    return itm;
            return null;
        }
        public virtual piBaseXML fromName(string name)
        {
            foreach (piBaseXML itm in this)
                if (itm != null && itm.name == name)
                    return itm;
            return null;
        }
        public virtual string nameFromID(int id)
        {
            piBaseXML itm = fromID(id);
            if (itm != null)
                return itm.name;
            // An unknown id gives "", the same result as an item whose name is empty.
            return "";
        }
        public virtual int idFromName(string name)
        {
            piBaseXML itm = fromName(name);
            if (itm != null)
                return itm.id;
            return -1;
        }
        public virtual piBaseXML createObject()
        {
            return new piBaseXML();
        }

        public virtual string objectType
        {
            get { return ""; }
        }
        public void load(string deviceID)
        {
        }
        public List<string> getAllNames(bool sort)
        {
            List<string> rtn = new List<string>();
            foreach (piBaseXML itm in this)
                if (itm != null)
                    rtn.Add(itm.name);
            // Sort uses the default string comparer, so the order follows the current culture and
            // null names come first.
            if (sort)
                rtn.Sort();
            return rtn;
        }
    }
}
