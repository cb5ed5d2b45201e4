using System;

using System.Windows.Forms;
using System.ComponentModel;

namespace bralaVo {

    #region XML Template
    /*

        <device type="standalone">
            <name>this is the name of the device - cannot be changed  ... it's the Guid!</name>
        
            <template auto="true">
                <model>BM 7000</model>
                <revision>ver 1.0</revision>
            </template>

            <connection type="ethernet">
                <ipAddress>192.168.168.16</ipAddress>
                <port>1234</port>
            </connection>
	
	        <callback show="true">
            </callback>
        </device>
    } */
    #endregion

    class piDeviceAuto : piDevice {

        /// <summary>
        /// Fixed to AUTO and marked read-only so the property grid shows the connection type but
        /// cannot change it.
        /// </summary>
        [ReadOnly(true)]
        public override piConnection connectionType {
            get { return piConnection.AUTO; }
        }
       
        /// <summary>
        /// Nothing to set up; all state comes from piDevice.
        /// </summary>
        public piDeviceAuto() {
        
        }
    }
}
