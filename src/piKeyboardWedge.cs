/*
 * Holds the keyboard wedge setting as an enabled flag plus a device name, and writes it to and
 * reads it from the environment XML as two child elements. A property-grid drop-down editor goes
 * the other way. ToString folds the two fields into one name from getAllNames for the list, and
 * EditValue turns the picked name back into a new object.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace bralaVo
{
    /// <summary>
    /// Keyboard wedge: off, or on through the WebSocket or the ActiveX Simulator. Kept in the
    /// environment's XML under piEnvironment.ITEM_KEYBOARD_WEDGE_DEVICE.
    /// </summary>
    public class piKeyboardWedge
    {
        public const string WEDGE_OFF = "Off";
        public const string WEDGE_WEBSOCKET = "WebSocket";
        public const string WEDGE_ACTIVEX_SIMULATOR = "ActiveX Simulator";

        public const string ITEM_ENABLED = "enabled";
        bool _enabled;

        [Browsable(false)]
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public const string ITEM_DEVICE = "device";
        /// <summary>
        /// Starts as WebSocket, so a wedge that was never given a device still has one when it is
        /// enabled.
        /// </summary>
        string _device = WEDGE_WEBSOCKET;

        [Browsable(false)]
        public string device
        {
            get { return _device; }
            set { _device = value; }
        }

        public static string[] getAllNames()
        {
            return new string[] { WEDGE_OFF, WEDGE_WEBSOCKET, WEDGE_ACTIVEX_SIMULATOR };
        }

        public override string ToString()
        {
            // While disabled the name is always Off, whatever device holds.
            return _enabled ? _device : WEDGE_OFF;
        }

        public void ToXML(ref XmlDocument xd, ref XmlNode xnMain)
        {
            XmlNode xnWedge = xd.CreateElement(piEnvironment.ITEM_KEYBOARD_WEDGE_DEVICE);
            xnWedge.appendChild(ref xd, ITEM_ENABLED, _enabled);
            xnWedge.appendChild(ref xd, ITEM_DEVICE, _device);
            xnMain.AppendChild(xnWedge);
        }

        public void FromXML(XmlNode pxn)
        {
            foreach (XmlNode xn in pxn.ChildNodes)
            {
                switch (xn.Name)
                {
                    // bool.Parse accepts only true or false, in any case, and throws on anything
                    // else. Unknown child elements are skipped, and a missing element leaves its
                    // field as it was.
                    case ITEM_ENABLED: _enabled = bool.Parse(xn.InnerText); break;
                    case ITEM_DEVICE: _device = xn.InnerText; break;
                }
            }
        }
    }

    public class keyboardWedgeTypeEditor : listTypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A null or foreign value gets a fresh default, so the list opens on Off.
            piKeyboardWedge kw = value as piKeyboardWedge ?? new piKeyboardWedge();
            string s = pick(provider, piKeyboardWedge.getAllNames(), kw.ToString());
            // No pick leaves the property exactly as it was.
            if (s == null)
                return value;
            // Picking Off keeps the old device so it is remembered for later. For example, an
            // enabled WebSocket wedge set to Off becomes enabled false with device WebSocket, and
            // shows as Off.
            return new piKeyboardWedge { enabled = (s != piKeyboardWedge.WEDGE_OFF), device = (s == piKeyboardWedge.WEDGE_OFF) ? kw.device : s };
        }
    }
}
