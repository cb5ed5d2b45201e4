using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// The gateway object behind bralaVo.pGateway.
    /// </summary>
    public class Gateway
    {
        public string machineName = Properties.Settings.Default.machineName;
        public formGateway formGateway;

        public static void debugError(string text)
        {
            bralaVo.Debug("ERROR: " + text);
        }
    }
}
