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
        public piTranslatorCollection translators = new piTranslatorCollection();

        /// <summary>
        /// LOAD_REMOTE_BROWSE: copies a picked file into the fonts folder and lists it on the Remote Files screen.
        /// LOAD_DEVICE_ADD: adds the COM port picked in frmVirtualComport to the device list.
        /// </summary>
        public void loadDialog(OP op, string arg = "")
        {
            if (op == OP.LOAD_REMOTE_BROWSE)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;

                string dir = piFiles.PATH_FILES + @"../fonts";
                Directory.CreateDirectory(dir);
                FileInfo fi = new FileInfo(ofd.FileName);
                fi.CopyTo(Path.Combine(dir, fi.Name), true);
                ucViewRemoteFontFiles.uc.add(fi.Name, 0);
            }
            else if (op == OP.LOAD_DEVICE_ADD)
            {
                frmVirtualComport frm = new frmVirtualComport();
                if (frm.ShowDialog() != DialogResult.OK || frm.selectedPort == null)
                    return;

                Properties.Settings.Default.DeviceList.Add(frm.selectedPort);
                Properties.Settings.Default.Save();
                bralaVo.updateViewFolders();
            }
        }

        /// <summary>
        /// A device's data line: a row of that table of the local database the Database screen shows.
        /// </summary>
        public void addData(piData data, string table)
        {
            try
            {
                using (System.Data.SQLite.SQLiteConnection conn = database.GetDatabase().open())
                {
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(
                        "INSERT INTO " + table + " (DB_AssetID, DB_O_Values, DB_TimeStart) VALUES (@id, @values, @time)", conn);
                    cmd.Parameters.AddWithValue("@id", data.id);
                    cmd.Parameters.AddWithValue("@values", data.values);
                    cmd.Parameters.AddWithValue("@time", data.time);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                debugError("addData " + table + ": " + e.Message);
            }
        }

        public static void debugError(string text)
        {
            bralaVo.Debug("ERROR: " + text);
        }

        #region Device link
        public List<string> errorList = new List<string>();

        /// <summary>
        /// Save and Connect: a device over TCP/IP at Settings.TCPIP_Server_URL (host:port), and a
        /// COM-port device for each port in the device list that has none yet.
        /// </summary>
        public void connectToServer()
        {
            string url = Properties.Settings.Default.TCPIP_Server_URL;
            try
            {
                string[] hostPort = url.Split(':');
                int port = Int32.Parse(hostPort[1]);
                System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();
                client.Connect(hostPort[0], port);

                piDevice device = new piDevice();
                device.parentGateway = this;
                piConnectionFixedTCPIP connection = (piConnectionFixedTCPIP)piConnection.fromName(piConnection.CT_FIXED_TCPIP);
                connection.ipAddress = hostPort[0];
                connection.port = port;
                connection.parentDevice = device;
                device.connectionType = connection;
                device.connected = true;
                connection.tcpSocket = new piSocket(client.Client, ref device);
                startDevice(device);
                showStatus("Connected to " + url);
            }
            catch (Exception ex)
            {
                showStatus("Connect to " + url + " failed: " + ex.Message);
            }

            foreach (string port in Properties.Settings.Default.DeviceList)
            {
                if (piSocketManager.instance().comPortClientExists(port))
                    continue;
                piDevice device = new piDevice(piConnection.COM_PORT);
                device.comPort = port;
                device.parentGateway = this;
                startDevice(device);
            }
        }

        private void startDevice(piDevice device)
        {
            lock (piDevice.lockDevices)
            {
                piDevice.devices.Add(device);
            }
            piDevice.currentDevice = device;
            device.start();
        }

        /// <summary>
        /// A file that a device asks to save, written into the output folder.
        /// </summary>
        public void addOutputFile(piDevice device, string name, string content)
        {
            Directory.CreateDirectory(bralaVo.OUTPUT_DIR);
            File.WriteAllText(Path.Combine(bralaVo.OUTPUT_DIR, name), content);
            bralaVo.Debug("Saved " + name + " from " + device.Name);
        }

        /// <summary>
        /// Socket errors, kept in errorList; the latest shows on the status strip.
        /// </summary>
        public void addErrorList(string text)
        {
            lock (errorList)
            {
                errorList.Add(text);
            }
            showStatus(text);
        }

        private void showStatus(string text)
        {
            bralaVo.Debug(text);
            if (bralaVo.mainForm != null && bralaVo.mainForm.IsHandleCreated)
                bralaVo.mainForm.BeginInvoke((MethodInvoker)delegate { bralaVo.tsslFile.Text = text; });
            else
                bralaVo.tsslFile.Text = text;
        }
        #endregion
    }
}
