/*
 * Creates and shows the main form, then checks its tabs, folders, timer, status strip, setup
 * screens and shutdown. The constructor redirects every data and transfer folder into a new
 * temporary folder, writes a minimal config there and records the settings that tests change.
 * Dispose restores and saves those settings, clears the static device state and deletes the
 * folder, ignoring any failure. Private controls and handlers are reached through reflection, and
 * pump handles queued window messages so the form has finished loading before assertions run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using bralaVo;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// The main window as Program.Main starts it, in a data folder of its own.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly string dir;
        private readonly bralaVo.Properties.Settings settings = bralaVo.Properties.Settings.Default;
        private readonly int oldFrequency;
        private readonly bool oldShowProperties, oldShowScreen;
        private readonly string oldName, oldUrl;
        private frmMain form;

        public MainWindowTests()
        {
            // Ends in a slash because the paths below are built by plain concatenation.
            dir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N")) + "/";
            piFiles.PATH_DATA = dir;
            piFiles.PATH_CONFIG = dir + piFiles.DIR_CONFIG;
            piFiles.PATH_DEVICES = dir + piFiles.DEVICES;
            piFiles.PATH_FILES = dir + "Files/";
            piFiles.PATH_CACHE = dir + "Cache/";
            piFiles.PATH_DESCRIPTOR = dir + "Descriptors/";
            bralaVo.bralaVo.OUTPUT_DIR = dir + "Output";
            bralaVo.bralaVo.INPUT_DIR = dir + "Input";
            bralaVo.bralaVo.ARCHIVE_DIR = dir + "Archive";
            bralaVo.bralaVo.SEND_DIR = dir + "Send";

            Directory.CreateDirectory(piFiles.PATH_CONFIG);
            // The config names the gateway and puts its database folder inside the temporary
            // folder.
            File.WriteAllText(Path.Combine(piFiles.PATH_CONFIG, "config.xml"),
                "<config><name>Gateway</name><dbDirectory>" + dir + "</dbDirectory></config>");

            // The form and Setup write settings to disk with Save, so the old values are kept here
            // and saved back in Dispose.
            oldFrequency = settings.defaultFrequency;
            oldShowProperties = settings.showProperties;
            oldName = settings.machineName;
            oldShowScreen = settings.showPropertiesScreen;
            oldUrl = settings.TCPIP_Server_URL;
        }

        public void Dispose()
        {
            // not disposed: the screens in the static fields (ucRun.uc) live on for the next window
            if (form != null && !form.IsDisposed)
            {
                // Disables the check timer so that no tick runs on the hidden form after the test.
                field<Timer>(form, "tmrCheck").Enabled = false;
                form.Hide();
            }
            // A disposed Run screen is replaced, since later windows reuse the static one.
            if (ucRun.uc.IsDisposed)
                ucRun.uc = new ucRun();
            settings.defaultFrequency = oldFrequency;
            settings.showProperties = oldShowProperties;
            settings.machineName = oldName;
            settings.showPropertiesScreen = oldShowScreen;
            settings.TCPIP_Server_URL = oldUrl;
            settings.Save();
            piDevice.devices.Clear();
            piDevice.currentDevice = null;
            bralaVo.bralaVo.mainForm = null;
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// Reads a private field of frmMain by name.
        /// </summary>
        private static T field<T>(frmMain f, string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        private frmMain start()
        {
            form = new frmMain();
            form.Show();
            pump();
            return form;
        }

        private static void pump()
        {
            // Five DoEvents passes let messages posted while the form was shown be handled.
            for (int n = 0; n < 5; n++)
                Application.DoEvents();
        }

        [Fact]
        public void startShowsScreensSwitchesThemAndRunsTimer()
        {
            // An unusual interval, so the timer check below proves the setting was used.
            settings.defaultFrequency = 1234;
            settings.showProperties = false;

            frmMain f = start();

            TabControl tc = field<TabControl>(f, "tcMain");
            Assert.Equal(new[] { "Run", "Setup", "Database", "Remote Files", "Properties" },
                tc.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray());
            // The shared static screens must be parented into their tabs.
            Assert.Same(tc.TabPages[0], ucRun.uc.Parent);
            Assert.Same(tc.TabPages[2], ucViewDatabase.uc.Parent);
            Assert.Same(tc.TabPages[3], ucViewRemoteFontFiles.uc.Parent);
            Assert.Same(f, bralaVo.bralaVo.mainForm);
            Assert.Same(f, bralaVo.bralaVo.tsslFile.Owner.FindForm());

            // Startup is expected to create every transfer and cache folder.
            foreach (string d in new[] { bralaVo.bralaVo.OUTPUT_DIR, bralaVo.bralaVo.INPUT_DIR, bralaVo.bralaVo.ARCHIVE_DIR,
                bralaVo.bralaVo.SEND_DIR, piFiles.PATH_FILES, piFiles.PATH_CACHE, piFiles.PATH_DESCRIPTOR })
                Assert.True(Directory.Exists(d), d);

            bralaVo.bralaVo.sendToScreen(OP.SCREEN_DATABASE);
            Assert.Equal("Database", tc.SelectedTab.Text);
            bralaVo.bralaVo.showProperties();
            Assert.Equal("Properties", tc.SelectedTab.Text);
            // A device-add request leaves the tab on Properties.
            bralaVo.bralaVo.sendToScreen(OP.LOAD_DEVICE_ADD);
            Assert.Equal("Properties", tc.SelectedTab.Text);

            Timer t = field<Timer>(f, "tmrCheck");
            Assert.True(t.Enabled);
            Assert.Equal(1234, t.Interval);

            // a tick with an empty output folder changes nothing; a new frequency takes effect
            settings.defaultFrequency = 300;
            // Calls the private tick handler directly; with no output files it must send nothing,
            // and it must pick up the new frequency.
            typeof(frmMain).GetMethod("tmrCheck_Tick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(f, new object[] { t, EventArgs.Empty });
            Assert.Equal(300, t.Interval);
            Assert.Empty(Directory.GetFiles(bralaVo.bralaVo.SEND_DIR));

            // closing saves the settings that Setup changed without saving, and closes the connected device
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // A listener on a free port acts as the connected device, so closing can be observed
            // on the wire.
            listener.Start();
            settings.TCPIP_Server_URL = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            bralaVo.bralaVo.pGateway.connectToServer();
            MemoryStream got = new MemoryStream();
            using (TcpClient device = listener.AcceptTcpClient())
            {
                // One connection is all that is needed, so the listener stops once it has been
                // accepted.
                listener.Stop();
                // Changed but not saved; the Reload after closing shows that Close saved it.
                settings.machineName = "Bench-2";
                f.Close();
                // the gateway has ended the link when Close returns, long before a keep-alive would time out
                device.GetStream().ReadTimeout = 1000;
                // CopyTo collects everything the gateway sent until it ends the link; if the read
                // timed out instead, it would throw.
                device.GetStream().CopyTo(got);
            }
            settings.Reload();
            Assert.Equal("Bench-2", settings.machineName);
            byte[] sent = got.ToArray();
            int last = 0;
            // Steps from frame to frame by 24 plus the length in bytes 6-9, so a frame with 6
            // member bytes spans 30. It keeps the start of the last frame, whose type byte must be
            // CLOSE_CONNECTION's.
            for (int at = 0; at < sent.Length; at += 24 + ((sent[at + 6] << 24) | (sent[at + 7] << 16) | (sent[at + 8] << 8) | sent[at + 9]))
                last = at;
            Assert.Equal(new piComMessage(piComMessage.MessageType.CLOSE_CONNECTION, "").getMessageType(), sent[last + 10]);
        }

        [Fact]
        public void showPropertiesSettingOpensOnProperties()
        {
            // With showProperties set, the form opens on the Properties tab.
            settings.showProperties = true;

            frmMain f = start();
            Assert.Equal("Properties", field<TabControl>(f, "tcMain").SelectedTab.Text);
        }

        [Fact]
        public void localViewFileShowsFolderAndFileInStatusStrip()
        {
            settings.showProperties = false;
            // One file in an XML folder of the cache, for the cache tree to list.
            Directory.CreateDirectory(piFiles.PATH_CACHE + "XML");
            File.WriteAllText(piFiles.PATH_CACHE + "XML/a.xml", "<a/>");

            frmMain f = start();
            bralaVo.bralaVo.sendToScreen(OP.SCREEN_SETUP);
            // Moves to the second page of both the general setup tabs and the device tabs, where
            // the cache tree sits.
            pump();
            ((TabControl)f.Controls.Find("tabGeneralSetup", true)[0]).SelectedIndex = 1;
            ((TabControl)f.Controls.Find("tcDevice", true)[0]).SelectedIndex = 1;
            pump();

            TreeView tv = (TreeView)f.Controls.Find("tvCacheFiles", true)[0];
            TreeNode xml = tv.Nodes.Cast<TreeNode>().First(n => n.Text == "XML");
            tv.SelectedNode = xml.Nodes["a.xml"];
            // The status text shows the file as folder\name, with a backslash.
            Assert.Equal("XML\\a.xml", bralaVo.bralaVo.tsslFile.Text);

            tv.SelectedNode = xml;
            // Selecting the folder node itself clears the text.
            Assert.Equal("", bralaVo.bralaVo.tsslFile.Text);

            bralaVo.bralaVo.loadViewDevice("COM7");
            // Viewing a device shows that device's file path.
            Assert.Equal(piFiles.pathDevice("COM7"), bralaVo.bralaVo.tsslFile.Text);
        }

        [Fact]
        public void setupGeneralGridShowsSettingsBringsPropertiesForwardAndSavesOnLeave()
        {
            settings.showProperties = false;
            settings.showPropertiesScreen = false;
            frmMain f = start();
            bralaVo.bralaVo.sendToScreen(OP.SCREEN_SETUP);
            pump();

            PropertyGrid pg = (PropertyGrid)f.Controls.Find("pgGeneral", true)[0];
            Assert.Same(settings, pg.SelectedObject);
            // Climbs from the selected item to the root, then looks one level below the categories
            // for the single item labelled Show Properties.
            GridItem root = pg.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            GridItem item = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == "Show Properties");
            // what the grid does when the user picks True
            object[] args = { true, null };
            // SetValue with true and null is the call the grid makes when the user picks True; it
            // must return true and bring the Properties tab forward.
            Assert.True((bool)item.GetType().GetMethod("SetValue").Invoke(item, args));
            Assert.Equal("Properties", field<TabControl>(f, "tcMain").SelectedTab.Text);

            // Raises Leave on the grid; after Reload the settings must hold showPropertiesScreen
            // true and a non-empty server URL, which shows that leaving saved them.
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pg, new object[] { EventArgs.Empty });
            settings.Reload();
            Assert.True(settings.showPropertiesScreen);
            Assert.NotEqual("", settings.TCPIP_Server_URL);
        }
    }
}
