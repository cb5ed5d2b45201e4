/*
 * Defines the base connection that device code talks to, plus a property-grid drop-down for
 * choosing its type. A connection converts to and from its type name, with fromName choosing the
 * subclass, so a string can be assigned where a connection is expected and a connection read back
 * as a string. In the base class reading gives an empty message, sending fails and the connection
 * is never connected, so real traffic needs one of the subclasses. The read and write error flags
 * are each read and written under their own lock.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Xml;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

namespace bralaVo
{
    /* piconnection is the base connection object. 
     */

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class piConnection : piBaseObject
    {
        public const string CT_FIXED_TCPIP = "FixedTCPIP";
        public const string CT_AUTO = "Auto";
        public const string CT_USB = "USB";
        public const string CT_BLUETOOTH = "Bluetooth";

        // a device's connection by its type name: a piConnection and its name convert both ways,
        // so these serve as switch constants and as connections
        public const string COM_PORT = "COMPort";
        public const string NONE = "None";
        public const string AUTO = CT_AUTO;

        /// <summary>
        /// A null connection becomes a null string.
        /// </summary>
        public static implicit operator string(piConnection pc)
        {
            return (pc == null) ? null : pc.connectionType;
        }

        public static implicit operator piConnection(string name)
        {
            return fromName(name);
        }

        // makes the connection class of that type
        public static piConnection fromName(string name)
        {
            piConnection pc;

            switch (name)
            {
                case CT_FIXED_TCPIP:
                    pc = new piConnectionFixedTCPIP();
                    break;
                case CT_AUTO:
                    pc = new piConnectionAuto();
                    break;
                case CT_USB:
                    pc = new piConnectionUSB();
                    break;
                case CT_BLUETOOTH:
                    pc = new piConnectionBluetooth();
                    break;
                case COM_PORT:
                    pc = new piConnectionVirtualPort();
                    break;
                default:
                    pc = new piConnection();
                    break;
            }

            // Name and connectionType both take the name as given, even in the default case.
            pc.Name = pc.connectionType = name;
            return pc;
        }

        private Object lockReadError=new Object();
        private bool _readError = false;
        [Browsable(false)]
        public bool readError
        {
            get 
            {
                lock (lockReadError)
                {
                    return _readError;
                }
            }
            set 
            {
                lock (lockReadError)
                {
                    _readError = value;
                }
            }
        }
        

        private Object lockWriteError=new Object();
        private bool _writeError = false;
        [Browsable(false)]
        public bool writeError
        {
            get
            {
                lock (lockWriteError)
                {
                    return _writeError;
                }
            }
            set
            {
                lock (lockWriteError)
                {
                    _writeError = value;
                }
            }
        }

        public const string ITEM_CONNECTION_TYPE = "connectionType";
        private string _connectionType;
        [Browsable(false)]
        public virtual string connectionType
        {
            get
            {
                return _connectionType;
            }
            set
            {
                _connectionType = value;
            }
        }

        

        /// <summary>
        /// fromName leaves this null; only the constructor that takes a device sets it.
        /// </summary>
        public piDevice parentDevice;

        public piConnection()
        {
            return;
        }
        public piConnection(string type)
        {
            Name = connectionType = type;
        }
        /// <summary>
        /// Unlike the string constructor, this one leaves Name unset.
        /// </summary>
        public piConnection(string type, ref piDevice parentDevice)
        {
            connectionType = type;
            
            this.parentDevice = parentDevice;
        }

        public override string ToString()
        {
            // A null type prints as an empty string.
            return String.Concat(connectionType);
        }

        /// <summary>
        /// Lists four names, leaving out COM_PORT and NONE, which fromName still accepts.
        /// </summary>
        public static string[] getAllTypes()
        {
            return new string[] { CT_FIXED_TCPIP, CT_AUTO, CT_USB, CT_BLUETOOTH };
        }

        public override void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            return;
        }

        public override void FromXML(XmlNode pxn)
        {
            return;
        }

        public virtual void reset()
        {
            return;
        }

        // these are for handling lower level connection handling - write/read buffers

        public virtual piComMessage readMessage()
        {
            // The base returns an empty message with type 0, not null.
            return new piComMessage();
        }

        public virtual piComMessage checkMessage()
        {
            return new piComMessage();
        }

        /// <summary>
        /// The base cannot send, so it always reports false.
        /// </summary>
        public virtual bool sendMessage(piComMessage pcm)
        {
            return false;
        }

        public virtual void close()
        {
            return;
        }

        [Browsable(false)]
        public virtual bool connected
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual int bytesAvailable
        {
            get { return 0; }
        }
    }

    // The connectionTypeEditor is used in the connection manager.

    public class connectionTypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _editorService;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
            
        /// <summary>
        /// Offers the same four names as getAllTypes. A pick returns a new connection from
        /// fromName, with fresh settings; closing without a pick returns the old value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (_editorService != null)
            {
                ListBox lb = new ListBox();
                lb.SelectedValueChanged += new EventHandler(OnListBoxSelectedValueChanged);

                lb.Items.Add("FixedTCPIP");
                lb.Items.Add("Auto");
                lb.Items.Add("USB");
                lb.Items.Add("Bluetooth");
                if (!value.Equals("unknown")) lb.SelectedItem = value;
                _editorService.DropDownControl(lb);
                string selected = (string)lb.SelectedItem;
                lb.Dispose();

                if (selected == null)
                    return value;
                else
                    return piConnection.fromName(selected);
            }
            return value;
        }

            /// <summary>
            /// Picking an item closes the drop-down at once, so EditValue continues with that item
            /// as the selection.
            /// </summary>
            private void OnListBoxSelectedValueChanged(object sender, EventArgs e)
            {
                _editorService.CloseDropDown();
            }
    }

}
