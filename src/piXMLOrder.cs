using System.Collections.Generic;
using System.IO;

namespace bralaVo
{
    public class piXMLOrder
    {        
        public static List<piXMLOrder> orders = new List<piXMLOrder>();

        private object lockOrder = new object();
        private bool _received;
        private string _xmlFilename;

        public bool received
        {
            get
            {
                bool rec = false;
                lock (lockOrder)
                {
                    rec = _received;
                }
                return rec;
            }
            set
            {
                lock (lockOrder)
                {
                    _received = value;
                }
            }
        }
        public string xmlFilename
        {
            get
            {
                string filename = "";
                lock (lockOrder)
                {
                    filename = _xmlFilename;
                }
                return filename;
            }
            set
            {
                FileInfo fi = new FileInfo(value);
                lock (lockOrder)
                {
                    _xmlFilename = fi.Name;
                }
            }
        }

        public piXMLOrder(string xmlFilename)
        {
            if (!string.IsNullOrEmpty(xmlFilename))
                this.xmlFilename = xmlFilename;
            received = false;
        }
        public static void setOrderReceived(string xmlFilename)
        {
            foreach (piXMLOrder x in orders)
            {
                if (x.xmlFilename == xmlFilename)
                {
                    x.received = true;
                    break;
                }
            }
        }
        public static bool isAllOrdersReceived()
        {
            bool received = true;
            foreach (piXMLOrder x in orders)
            {
                if (x.received == false)
                {
                    received = x.received;
                    break;
                }
            }
            return received;
        }
     }
}
