/*
 * Drives the Run, Setup, Setup Device and Remote Files user controls as a user would, each docked
 * in one host form. The constructor points the data, output, input, archive and send folders at a
 * new temporary directory, records the settings the tests change, and makes sure the gateway form
 * exists. Dispose restores those settings, saves them and removes the directory. Modal dialogs are
 * handled by arming whenShown before the click that opens them, because that click doesn't return
 * until the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using bralaVo;
using App = bralaVo.bralaVo;
using Xunit;

namespace Gateway.Tests
{
    // The Run, Setup (options, Device) and Remote Files screens, each hosted in a form of its own.
    public class ScreensTests : IDisposable
    {
        /// <summary>
        /// Ends in a slash, because the paths below are built by plain string concatenation.
        /// </summary>
        private readonly string dir;
        private readonly bralaVo.Properties.Settings settings = bralaVo.Properties.Settings.Default;
        /// <summary>
        /// Values of the settings the tests overwrite. Dispose restores and saves them, since Save
        /// makes changes last beyond the test run.
        /// </summary>
        private readonly Dictionary<string, object> oldSettings = new Dictionary<string, object>();
        private readonly string[] oldDevices;
        private readonly Form host = new Form();

        public ScreensTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid().ToString("N")) + "/";
            // Redirects the static paths the screens read, so the tests work only on files under
            // dir.
            piFiles.PATH_DATA = dir;
            piFiles.PATH_FILES = dir + "Files/";
            piFiles.PATH_CACHE = dir + "Cache/";
            piFiles.PATH_DESCRIPTOR = dir + "Descriptors/";
            App.OUTPUT_DIR = dir + "Output";
            App.INPUT_DIR = dir + "Input";
            App.ARCHIVE_DIR = dir + "Archive";
            App.SEND_DIR = dir + "Send";
            foreach (string d in new[] { App.OUTPUT_DIR, App.INPUT_DIR, App.ARCHIVE_DIR,
                App.SEND_DIR, piFiles.PATH_FILES, piFiles.PATH_DESCRIPTOR, dir + "fonts" })
                Directory.CreateDirectory(d);

            foreach (string name in new[] { "defaultFrequency", "screenFrequency", "screenSize", "visibleScreen", "machineName", "translationDefinition", "TCPIP_Server_URL", "screenWidth", "screenHeight" })
                oldSettings[name] = settings[name];
            oldDevices = settings.DeviceList.Cast<string>().ToArray();
            // The gateway form is created once and reused, since the Setup tests resize, show and
            // hide it.
            if (App.pGateway.formGateway == null)
                App.pGateway.formGateway = new formGateway();
        }

        public void Dispose()
        {
            host.Dispose();
            // The setup test can leave the gateway form visible.
            App.pGateway.formGateway.Hide();
            foreach (KeyValuePair<string, object> kv in oldSettings)
                settings[kv.Key] = kv.Value;
            // The device list is a collection, so it is cleared and refilled rather than assigned
            // back.
            settings.DeviceList.Clear();
            settings.DeviceList.AddRange(oldDevices);
            settings.Save();
            // A failure to remove the temp directory is ignored, so cleanup can't fail the test.
            try { Directory.Delete(dir, true); } catch { }
        }

        private T show<T>(T uc) where T : Control
        {
            uc.Dock = DockStyle.Fill;
            host.Size = new System.Drawing.Size(900, 600);
            host.Controls.Add(uc);
            // Show followed by DoEvents lets the control's load and layout messages run before the
            // test drives it.
            host.Show();
            Application.DoEvents();
            return uc;
        }

        /// <summary>
        /// Searches all descendants; Single throws if the name is missing or used twice.
        /// </summary>
        private static T find<T>(Control c, string name) where T : Control => (T)c.Controls.Find(name, true).Single();

        private static ToolStripItem button(Control c, string toolStrip, string name) => find<ToolStrip>(c, toolStrip).Items[name];

        /// <summary>
        /// Calls a protected On... method by reflection, raising the event as the control itself
        /// would; for example, OnLeave commits a text box.
        /// </summary>
        private static void raise(Control c, string onEvent) =>
            c.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

        // runs act on the first shown form that matches (for modal dialogs)
        private static void whenShown(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread, even while a modal dialog runs its own
            // message loop, so it can act on a dialog that blocks the caller.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
                if (f == null)
                    return;
                // The timer is stopped and disposed before act runs, so act runs once even if it
                // opens or closes forms that pump messages.
                t.Stop();
                t.Dispose();
                act(f);
            };
            t.Start();
        }

        /// <summary>
        /// Every descendant, depth first, with each control listed before its children.
        /// </summary>
        private static IEnumerable<Control> all(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));

        private static void leave(Control c, string name, string text)
        {
            find<TextBox>(c, name).Text = text;
            // The text is set first and Leave is raised after, as when the user tabs away from the
            // box.
            raise(find<TextBox>(c, name), "OnLeave");
        }

        private static void pickFile(string path)
        {
            whenShown(f => f.GetType().FullName.Contains("DialogForm"), f =>
            {
                // Types the path into the combo box nearest the top of the file dialog. A null
                // path presses Cancel instead.
                if (path != null)
                    all(f).Where(x => x.GetType() == typeof(ComboBox)).OrderBy(x => x.Top).First().Text = path;
                // Button texts are compared with their & mnemonic removed.
                all(f).OfType<Button>().First(b => b.Text.Replace("&", "") == (path == null ? "Cancel" : "Open")).PerformClick();
            });
        }

        private static void pickPort(string port)
        {
            whenShown(f => f is frmVirtualComport, f =>
            {
                ListBox lb = find<ListBox>(f, "lbPorts");
                // The port is added and selected in one step, since Items.Add returns the new
                // item's index.
                if (port != null)
                    lb.SelectedIndex = lb.Items.Add(port);
                find<Button>(f, "btnOK").PerformClick();
            });
        }

        private void writeOut(string name, string text)
        {
            File.WriteAllText(Path.Combine(App.OUTPUT_DIR, name), text);
            // The 20 ms pause gives each file a distinct write time, which the oldest-first order
            // in the run test relies on.
            Thread.Sleep(20);
        }

        [Fact]
        public void runProcessesRecordGroupsOldestFirstAndTypeFlipsDirection()
        {
            // The sync files are written in order from g1 to g4, so g1 is the oldest group; only
            // g1 and g2 also get data files.
            foreach (string g in new[] { "g1", "g2", "g3", "g4" })
                writeOut("out.sync." + g + ".txt", "");
            writeOut("out.general.g1.txt", "S-001|Lot, 7\nsecond line");
            writeOut("out.instrument.g1.txt", "HPLC-1|C18");
            writeOut("out.sequence.g1.txt", "seq 1");
            writeOut("out.injection.g1.txt", "inj|1");
            foreach (string kind in new[] { "general", "instrument", "sequence", "injection" })
                writeOut("out." + kind + ".g2.txt", kind == "general" ? "S-002" : "GC-2");
            ucRun run = show(new ucRun());

            // One tick handles only the oldest group, g1, and reports it under the name
            // out.all.g1.txt.
            run.addToList("");

            Assert.Equal(new[] { "Processing Record for out.all.g1.txt" }, find<ListBox>(run, "lbRun").Items.Cast<string>());
            // The general and instrument files go to Archive, all four g1 files appear in Send
            // renamed from out. to in., none are left in Input, and g1's sync file is gone.
            Assert.Equal(new[] { "out.general.g1.txt", "out.instrument.g1.txt" },
                Directory.GetFiles(App.ARCHIVE_DIR).Select(Path.GetFileName).OrderBy(x => x));
            Assert.Equal(new[] { "in.general.g1.txt", "in.injection.g1.txt", "in.instrument.g1.txt", "in.sequence.g1.txt" },
                Directory.GetFiles(App.SEND_DIR).Select(Path.GetFileName).OrderBy(x => x));
            Assert.Empty(Directory.GetFiles(App.INPUT_DIR));
            Assert.False(File.Exists(Path.Combine(App.OUTPUT_DIR, "out.sync.g1.txt")));
            DataGridView dgv = find<DataGridView>(run, "dgvRun");
            Func<DataTable> dt = () => (DataTable)((BindingSource)dgv.DataSource).DataSource;
            // The grid holds the pipe-separated fields from the first line of the general and
            // instrument files, with the comma dropped from "Lot, 7"; "second line" doesn't
            // appear.
            Assert.Equal(new[] { "S-001", "Lot 7", "HPLC-1", "C18" }, dt().Rows.Cast<DataRow>().Select(r => (string)r["Data"]));

            // the next tick takes the next group; then two sync files are not a group
            run.addToList("");
            run.addToList("");
            Assert.Equal(new[] { "Processing Record for out.all.g1.txt", "Processing Record for out.all.g2.txt" },
                find<ListBox>(run, "lbRun").Items.Cast<string>());
            // Two groups of four files leave eight in Send, while g3 and g4 stay because each has
            // only a sync file.
            Assert.Equal(8, Directory.GetFiles(App.SEND_DIR).Length);
            Assert.Equal(new[] { "out.sync.g3.txt", "out.sync.g4.txt" },
                Directory.GetFiles(App.OUTPUT_DIR).Select(Path.GetFileName).OrderBy(x => x));

            Assert.True(dgv.Visible);
            DataTable last = dt();
            Assert.Equal(new[] { "S-002", "GC-2" }, last.Rows.Cast<DataRow>().Select(r => (string)r["Data"]));
            // Rows start marked toSend, and the toolbar button flips them to fromLIS.
            Assert.All(last.Rows.Cast<DataRow>(), r => Assert.Equal("toSend", r["Direction"]));

            button(run, "tsData", "tsbDataDirection").PerformClick();
            Assert.All(last.Rows.Cast<DataRow>(), r => Assert.Equal("fromLIS", r["Direction"]));

            // with a nameless sync file oldest, sync files an hour old are stale and deleted
            writeOut("out.sync..txt", "");
            foreach (string f in Directory.GetFiles(App.OUTPUT_DIR))
                File.SetLastWriteTime(f, DateTime.Now.AddMinutes(f.Contains("..") ? -63 : -62));
            run.addToList("");
            // That tick leaves the output folder empty.
            Assert.Empty(Directory.GetFiles(App.OUTPUT_DIR));
        }

        [Fact]
        public void setupOptionsChangeTheirSettings()
        {
            File.WriteAllText(piFiles.PATH_DESCRIPTOR + "orders.xml", "<x/>");
            File.WriteAllText(piFiles.PATH_DESCRIPTOR + "gw-detection.xml", "<x/>");
            ucSetup setup = show(new ucSetup());

            // Each value is applied when its box loses focus.
            leave(setup, "tbCheckFrequency", "2500");
            leave(setup, "tbScreenUpdateFrequency", "750");
            Assert.Equal(2500, settings.defaultFrequency);
            Assert.Equal(750, settings.screenFrequency);

            // Size option 3 stores 3 and resizes the gateway form's client area to 480 by 800.
            find<RadioButton>(setup, "rbSize3").PerformClick();
            Assert.Equal(3, settings.screenSize);
            Assert.Equal(new System.Drawing.Size(480, 800), App.pGateway.formGateway.ClientSize);

            ComboBox cb = find<ComboBox>(setup, "cbTranslator");
            // The list is filled when it drops down.
            raise(cb, "OnDropDown");
            // Only orders is listed beside None, without its .xml, and gw-detection.xml is left
            // out.
            Assert.Equal(new[] { "None", "orders" }, cb.Items.Cast<string>());
            cb.SelectedIndex = 1;
            // Choosing orders sets both the saved definition and
            // piFiles.errorPIMLDefinitionFilename.
            Assert.Equal("orders", settings.translationDefinition);
            Assert.Equal("orders", piFiles.errorPIMLDefinitionFilename);

            // The check box shows and hides the gateway form directly.
            find<CheckBox>(setup, "cbShowScreen").Checked = true;
            Assert.True(App.pGateway.formGateway.Visible);
            find<CheckBox>(setup, "cbShowScreen").Checked = false;
            Assert.False(App.pGateway.formGateway.Visible);

            // The name goes to both the running gateway and the saved settings.
            leave(setup, "tbName", "Line 4");
            Assert.Equal("Line 4", App.pGateway.machineName);
            Assert.Equal("Line 4", settings.machineName);
        }

        [Fact]
        public void invalidFrequencyWarnsAndKeepsOldValue()
        {
            ucSetup setup = show(new ucSetup());
            int old = settings.defaultFrequency;
            string warning = null;
            // Armed before the leave, since the warning is modal and the leave returns only after
            // the timer closes it.
            whenShown(f => f.Text == "Warning", f => { warning = f.Text; f.Close(); });

            leave(setup, "tbCheckFrequency", "abc");

            Assert.Equal("Warning", warning);
            // A non-numeric entry leaves the saved frequency as it was.
            Assert.Equal(old, settings.defaultFrequency);
        }

        [Fact]
        public void deviceAddedThroughDialogIsListedAndRemoved()
        {
            ucSetupDevice device = show(new ucSetupDevice());
            // Armed before Add, which opens frmVirtualComport modally; the port is put into the
            // dialog's list and OK is pressed.
            pickPort("/dev/ttyGW9");
            button(device, "toolStrip1", "tsbDeviceAdd").PerformClick();

            Assert.Contains("/dev/ttyGW9", settings.DeviceList.Cast<string>());
            // Reload rereads the saved settings, which shows that the port was saved and not only
            // held in memory.
            settings.Reload();
            Assert.Contains("/dev/ttyGW9", settings.DeviceList.Cast<string>());

            // Hiding and showing the control again is expected to rebuild both trees from the
            // settings.
            device.Hide();
            device.Show();
            TreeView tvDevices = find<TreeView>(device, "tvDevices");
            TreeNode node = tvDevices.Nodes.Cast<TreeNode>().Single(n => n.Text == "/dev/ttyGW9");
            // Every remote folder node gets a child for the new device.
            Assert.All(find<TreeView>(device, "tvViewRemoteFolders").Nodes.Cast<TreeNode>(),
                folder => Assert.Contains("/dev/ttyGW9", folder.Nodes.Cast<TreeNode>().Select(n => n.Text)));

            tvDevices.SelectedNode = node;
            // Selecting a device node makes it the TCPIP_Server_URL setting.
            Assert.Equal("/dev/ttyGW9", settings.TCPIP_Server_URL);
            button(device, "toolStrip1", "tsbDeviceRemove").PerformClick();
            Assert.DoesNotContain("/dev/ttyGW9", settings.DeviceList.Cast<string>());
            Assert.DoesNotContain(node, tvDevices.Nodes.Cast<TreeNode>());
        }

        [Fact]
        public void deviceDialogCancelledOrEmptyAddsNothing()
        {
            int count = settings.DeviceList.Count;
            // The first dialog gets Cancel, and the second gets OK with no port selected; neither
            // adds a device.
            whenShown(f => f is frmVirtualComport, f => find<Button>(f, "btnCancel").PerformClick());
            // loadDialog blocks until its dialog closes, so each handler is armed before the call
            // that opens that dialog.
            App.pGateway.loadDialog(OP.LOAD_DEVICE_ADD, "");
            pickPort(null);
            App.pGateway.loadDialog(OP.LOAD_DEVICE_ADD, "");
            Assert.Equal(count, settings.DeviceList.Count);
        }

        [Fact]
        public void remoteFilesRefreshAddAndRemove()
        {
            string fonts = dir + "fonts/";
            // a and b are in the fonts folder, and c sits outside it for Add to copy in.
            File.WriteAllText(fonts + "a.ttf", "a");
            File.WriteAllText(fonts + "b.ttf", "b");
            File.WriteAllText(dir + "c.ttf", "c");
            ucViewRemoteFontFiles.uc = show(new ucViewRemoteFontFiles());
            TreeView tv = find<TreeView>(ucViewRemoteFontFiles.uc, "tvRemoteFiles");
            Func<IEnumerable<string>> listed = () => tv.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(x => x).ToArray();

            // Refresh lists the files in the fonts folder.
            button(ucViewRemoteFontFiles.uc, "toolStrip1", "tsbRefresh").PerformClick();
            Assert.Equal(new[] { "a.ttf", "b.ttf" }, listed());

            pickFile(dir + "c.ttf");
            button(ucViewRemoteFontFiles.uc, "toolStrip1", "tsbAdd").PerformClick();
            Assert.Equal(new[] { "a.ttf", "b.ttf", "c.ttf" }, listed());
            // Add copies the chosen file into the fonts folder with its content.
            Assert.Equal("c", File.ReadAllText(fonts + "c.ttf"));

            // Cancel, and Remove with nothing selected, change nothing
            pickFile(null);
            button(ucViewRemoteFontFiles.uc, "toolStrip1", "tsbAdd").PerformClick();
            tv.SelectedNode = null;
            button(ucViewRemoteFontFiles.uc, "toolStrip1", "tsbRemove").PerformClick();
            Assert.Equal(3, Directory.GetFiles(fonts).Length);

            tv.SelectedNode = tv.Nodes.Cast<TreeNode>().Single(n => n.Text == "a.ttf");
            // Remove deletes the selected file from the folder as well as from the tree.
            button(ucViewRemoteFontFiles.uc, "toolStrip1", "tsbRemove").PerformClick();
            Assert.Equal(new[] { "b.ttf", "c.ttf" }, listed());
            Assert.Equal(new[] { "b.ttf", "c.ttf" }, Directory.GetFiles(fonts).Select(Path.GetFileName).OrderBy(x => x));
        }
    }
}
