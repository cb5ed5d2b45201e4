using System;
using System.IO;
using System.Linq;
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
        private readonly bool oldShowProperties;
        private frmMain form;

        public MainWindowTests()
        {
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
            File.WriteAllText(Path.Combine(piFiles.PATH_CONFIG, "config.xml"),
                "<config><name>Gateway</name><dbDirectory>" + dir + "</dbDirectory></config>");

            oldFrequency = settings.defaultFrequency;
            oldShowProperties = settings.showProperties;
        }

        public void Dispose()
        {
            // not disposed: the screens in the static fields (ucRun.uc) live on for the next window
            if (form != null)
            {
                field<Timer>(form, "tmrCheck").Enabled = false;
                form.Hide();
            }
            settings.defaultFrequency = oldFrequency;
            settings.showProperties = oldShowProperties;
            bralaVo.bralaVo.mainForm = null;
            try { Directory.Delete(dir, true); } catch { }
        }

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
            for (int n = 0; n < 5; n++)
                Application.DoEvents();
        }

        [Fact]
        public void startShowsScreensSwitchesThemAndRunsTimer()
        {
            settings.defaultFrequency = 1234;
            settings.showProperties = false;

            frmMain f = start();

            TabControl tc = field<TabControl>(f, "tcMain");
            Assert.Equal(new[] { "Run", "Setup", "Database", "Remote Files", "Properties" },
                tc.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray());
            Assert.Same(tc.TabPages[0], ucRun.uc.Parent);
            Assert.Same(tc.TabPages[2], ucViewDatabase.uc.Parent);
            Assert.Same(tc.TabPages[3], ucViewRemoteFontFiles.uc.Parent);
            Assert.Same(f, bralaVo.bralaVo.mainForm);
            Assert.Same(f, bralaVo.bralaVo.tsslFile.Owner.FindForm());

            foreach (string d in new[] { bralaVo.bralaVo.OUTPUT_DIR, bralaVo.bralaVo.INPUT_DIR, bralaVo.bralaVo.ARCHIVE_DIR,
                bralaVo.bralaVo.SEND_DIR, piFiles.PATH_FILES, piFiles.PATH_CACHE, piFiles.PATH_DESCRIPTOR })
                Assert.True(Directory.Exists(d), d);

            bralaVo.bralaVo.sendToScreen(OP.SCREEN_DATABASE);
            Assert.Equal("Database", tc.SelectedTab.Text);
            bralaVo.bralaVo.showProperties();
            Assert.Equal("Properties", tc.SelectedTab.Text);
            bralaVo.bralaVo.sendToScreen(OP.LOAD_DEVICE_ADD);
            Assert.Equal("Properties", tc.SelectedTab.Text);

            Timer t = field<Timer>(f, "tmrCheck");
            Assert.True(t.Enabled);
            Assert.Equal(1234, t.Interval);

            // a tick with an empty output folder changes nothing; a new frequency takes effect
            settings.defaultFrequency = 300;
            typeof(frmMain).GetMethod("tmrCheck_Tick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(f, new object[] { t, EventArgs.Empty });
            Assert.Equal(300, t.Interval);
            Assert.Empty(Directory.GetFiles(bralaVo.bralaVo.SEND_DIR));
        }

        [Fact]
        public void showPropertiesSettingOpensOnProperties()
        {
            settings.showProperties = true;

            frmMain f = start();
            Assert.Equal("Properties", field<TabControl>(f, "tcMain").SelectedTab.Text);
        }

        [Fact]
        public void localViewFileShowsFolderAndFileInStatusStrip()
        {
            settings.showProperties = false;
            Directory.CreateDirectory(piFiles.PATH_CACHE + "XML");
            File.WriteAllText(piFiles.PATH_CACHE + "XML/a.xml", "<a/>");

            frmMain f = start();
            bralaVo.bralaVo.sendToScreen(OP.SCREEN_SETUP);
            pump();
            ((TabControl)f.Controls.Find("tabGeneralSetup", true)[0]).SelectedIndex = 1;
            ((TabControl)f.Controls.Find("tcDevice", true)[0]).SelectedIndex = 1;
            pump();

            TreeView tv = (TreeView)f.Controls.Find("tvCacheFiles", true)[0];
            TreeNode xml = tv.Nodes.Cast<TreeNode>().First(n => n.Text == "XML");
            tv.SelectedNode = xml.Nodes["a.xml"];
            Assert.Equal("XML\\a.xml", bralaVo.bralaVo.tsslFile.Text);

            tv.SelectedNode = xml;
            Assert.Equal("", bralaVo.bralaVo.tsslFile.Text);

            bralaVo.bralaVo.loadViewDevice("COM7");
            Assert.Equal(piFiles.pathDevice("COM7"), bralaVo.bralaVo.tsslFile.Text);
        }

        [Fact]
        public void rulesBehindTheScreens()
        {
            Assert.Equal(250, piValidate.getInteger("250"));
            Assert.Equal(-1, piValidate.getInteger("abc"));
            Assert.Equal(-1, piValidate.getInteger("1.5"));
            Assert.Equal(-1, piValidate.getInteger(""));

            int oldSize = settings.screenSize;
            try
            {
                using (formGateway g = new formGateway())
                {
                    settings.screenSize = 2;
                    g.updateScreenSize();
                    Assert.Equal(new System.Drawing.Size(360, 600), g.ClientSize);
                    settings.screenSize = 3;
                    g.updateScreenSize();
                    Assert.Equal(480, settings.screenWidth);
                    Assert.Equal(800, g.ClientSize.Height);
                }
            }
            finally
            {
                settings.screenSize = oldSize;
                settings.screenWidth = bralaVo.bralaVo.DEFAULT_SCREEN_WIDTH;
                settings.screenHeight = bralaVo.bralaVo.DEFAULT_SCREEN_HEIGHT;
            }

            Assert.Equal(ConnectionS3000.STATUS_OFFLINE, bralaVo.bralaVo.dbConnectionState());
            piDevice device = new piDevice();
            piDevice.devices.Add(device);
            try
            {
                device.connected = true;
                Assert.Equal(ConnectionS3000.STATUS_ONLINE, bralaVo.bralaVo.dbConnectionState());
                device.connected = false;
                Assert.Equal(ConnectionS3000.STATUS_OFFLINE, bralaVo.bralaVo.dbConnectionState());
            }
            finally
            {
                piDevice.devices.Remove(device);
            }

            // a saved setting reads back, and one still at its default does not turn into ""
            string oldName = settings.machineName;
            try
            {
                settings.machineName = "ui-test";
                settings.Save();
                settings.Reload();
                Assert.Equal("ui-test", settings.machineName);
                Assert.NotEqual("", settings.TCPIP_Server_URL);
                Assert.Equal(oldFrequency, settings.defaultFrequency);
            }
            finally
            {
                settings.machineName = oldName;
                settings.Save();
            }

            Directory.CreateDirectory(piFiles.PATH_FILES);
            string font = piFiles.PATH_FILES + "f.ttf";
            File.WriteAllText(font, "x");
            piFiles.remoteDelete(font);
            Assert.False(File.Exists(font));
        }
    }
}
