/*
 * Holds the settings of a TCP/IP data source (address, port and message format) as values the
 * property grid can edit. It gives the format property a drop-down of the two format names.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Net.Sockets;

namespace bralaVo
{
    public class piDataSourceTCPIP : piDataSource
    {
        public const string FORMAT_CHROMELEON = "Chromeleon";
        public const string FORMAT_COMMA_SEPERATED = "Comma Seperated";

        public const string ITEM_IP_ADDRESS = "IP Address";
        string _ipAddress = "127.0.0.1";
        [DisplayName("IP Address")]
        public string ipAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }
        public const string ITEM_PORT = "Port";
        int _port = 4001;
        [DisplayName("Port")]
        public int port
        {
            get { return _port; }
            set { _port = value; }
        }
        public const string ITEM_FORMAT = "Format";
        string _format = FORMAT_COMMA_SEPERATED;
        /// <summary>
        /// The converter limits the grid's choices to getAllFormats; the comma-separated format is
        /// the default.
        /// </summary>
        [TypeConverter(typeof(formatConverter))]
        [DisplayName("Format")]
        public string format
        {
            get { return _format; }
            set { _format = value; }
        }

        #region Housekeeping

        public override string ToString()
        {
            return "piDataSourceTCPIP";
        }
        /// <summary>
        /// Builds a fresh array on each call, in the order the drop-down shows the names.
        /// </summary>
        public static string[] getAllFormats()
        {
            return new string[] { FORMAT_CHROMELEON, FORMAT_COMMA_SEPERATED };
        }
        public piDataSourceTCPIP()
        {

        }
        #endregion
    }
    #region Formats
    /// <summary>
    /// Returning true from GetStandardValuesExclusive makes the grid offer the list without free
    /// text. ConvertFrom still passes any string through unchanged and leaves other source types to
    /// the base class.
    /// </summary>
    public class formatConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(piDataSourceTCPIP.getAllFormats());
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return false;
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
                return value;
                        
            return base.ConvertFrom(context, culture, value);
        }
    }
    #endregion
}
