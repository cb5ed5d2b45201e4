/*
 * Exercises the Properties screen and the parts the property grid relies on, without a real grid.
 * A fake context stands in for the grid's drop-down, and two helpers repeat what the grid does:
 * one runs a property's UITypeEditor and sets the result, and the other runs its TypeConverter on
 * a text. toXML writes model objects into a throwaway XmlDocument, and fresh instances read them
 * back to check the round trip. Tests set static state (environment, current device, orders,
 * translators), and Dispose clears it after each test.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using bralaVo;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>The Properties screen, the grid's editors and converters, the data model's XML.</summary>
    public class PropertiesTests : IDisposable
    {
        /// <summary>Stands in for the grid: its drop-down picks the named item.</summary>
        class pick : IServiceProvider, IWindowsFormsEditorService, ITypeDescriptorContext
        {
            /// <summary>
            /// The text the fake drop-down selects, matching an item the editor put in its ListBox.
            /// </summary>
            readonly string item;
            public pick(string item, object instance) { this.item = item; Instance = instance; }
            /// <summary>
            /// Only the editor service is offered, and this object is that service, so an editor
            /// that asks for it gets the fake drop-down.
            /// </summary>
            public object GetService(Type t) => t == typeof(IWindowsFormsEditorService) ? this : null;
            /// <summary>
            /// Setting SelectedItem on the editor's ListBox takes the place of a user's click,
            /// before DropDownControl returns to the editor.
            /// </summary>
            public void DropDownControl(Control c) { ((ListBox)c).SelectedItem = item; }
            public void CloseDropDown() { }
            /// <summary>
            /// Any modal dialog an editor opens is answered with Cancel.
            /// </summary>
            public DialogResult ShowDialog(Form f) => DialogResult.Cancel;
            public IContainer Container => null;
            /// <summary>
            /// The object being edited, passed in so that editors reading the context's Instance
            /// see it.
            /// </summary>
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor => null;
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
        }

        /// <summary>What the grid does for a property with an editor: edit, then set.</summary>
        static object edit(object obj, string property, string item)
        {
            // Looked up through TypeDescriptor, as the grid does, so the editor and converter
            // declared for the property are the ones used.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[property];
            pick p = new pick(item, obj);
            // The same object serves as both the context and the service provider. The editor
            // receives the current value, and its return value is stored through the descriptor.
            pd.SetValue(obj, ((UITypeEditor)pd.GetEditor(typeof(UITypeEditor))).EditValue(p, p, pd.GetValue(obj)));
            // The value is read back after setting, so any change the setter makes shows in the
            // result.
            return pd.GetValue(obj);
        }

        /// <summary>What the grid does with a converter's drop-down: convert the text, then set.</summary>
        static object convert(object obj, string property, string text)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[property];
            // ConvertFromString runs before SetValue, so an unlisted text throws before anything
            // is stored.
            pd.SetValue(obj, pd.Converter.ConvertFromString(text));
            return pd.GetValue(obj);
        }

        static XmlNode toXML(Action<XmlDocument, XmlNode> write)
        {
            XmlDocument xd = new XmlDocument();
            // A root element gives the writer a parent to append to, and gives the node read back
            // a ParentNode.
            XmlNode root = xd.CreateElement("root");
            xd.AppendChild(root);
            write(xd, root);
            // The first node the writer appended under root. The tests pass it to FromXML, or pass
            // its ParentNode for translators.
            return root.FirstChild;
        }

        /// <summary>
        /// Clears the static state the tests set, so one test's environment, device, orders or
        /// translators don't reach the next test.
        /// </summary>
        public void Dispose()
        {
            piEnvironment.environment = null;
            piDevice.currentDevice = null;
            piXMLOrder.orders.Clear();
            bralaVo.bralaVo.pGateway.translators.Clear();
        }

        [Fact]
        public void PropertiesScreenShowsTheEnvironmentAndTheCurrentDevice()
        {
            piEnvironment.environment = new piEnvironment();
            // With no current device, loadObjects is expected to leave the device panel collapsed.
            piDevice.currentDevice = null;
            using (ucProperties uc = new ucProperties())
            {
                uc.loadObjects();
                SplitContainer sc = uc.Controls.OfType<SplitContainer>().Single();
                PropertyGrid env = sc.Panel1.Controls.OfType<PropertyGrid>().Single();
                PropertyGrid dev = sc.Panel2.Controls.OfType<PropertyGrid>().Single();
                Assert.Same(piEnvironment.environment, env.SelectedObject);
                Assert.True(sc.Panel2Collapsed);

                piDevice.currentDevice = new piDevice();
                // loadObjects must be called again to pick up the new current device; the
                // right-hand grid then shows it and the panel opens.
                uc.loadObjects();
                Assert.Same(piDevice.currentDevice, dev.SelectedObject);
                Assert.False(sc.Panel2Collapsed);
            }
        }

        [Fact]
        public void ConvertersSetValuesOfThePropertysOwnType()
        {
            piEnvironment e = new piEnvironment();
            // Each drop-down text becomes the int that the property stores, and the asserts pin
            // each mapping: the 50 Hz item gives 1000 for screenUpdateFrequency, and the 500 Hz
            // item gives 2 for pingFrequency. A text not in the list throws NotSupportedException.
            Assert.Equal(250, convert(e, "checkFrequency", piFrequency.FREQUENCY_10HZ));
            Assert.Equal(1000, convert(e, "checkFrequency", piFrequency.FREQUENCY_1HZ));
            Assert.Equal(1000, convert(e, "screenUpdateFrequency", piFrequency.FREQUENCY_50HZ));
            Assert.Equal(2, convert(e, "pingFrequency", piFrequency.FREQUENCY_500HZ));
            Assert.Equal(13, convert(e, "stableCount", piStable.STABLE_13));
            Assert.Throws<NotSupportedException>(() => convert(e, "checkFrequency", "7 Hz"));

            piArchiveOn on = new piArchiveOn();
            // The archive time converts as a plain number, which ToString later shows as 17:30.
            Assert.Equal(1730, convert(on, "time", "1730"));
        }

        [Fact]
        public void EditorsSetValuesOfThePropertysOwnType()
        {
            piEnvironment e = new piEnvironment();
            // Set before editing, so the test can see that the editor keeps the column when it
            // switches laserManage on.
            e.laserManage.column = 4;
            piLaserManage lm = (piLaserManage)edit(e, "laserManage", "On");
            Assert.True(lm.enabled);
            Assert.Equal(4, lm.column);
            // Switching laserManage off shows as "Off" in its text.
            Assert.Equal("Off", edit(e, "laserManage", "Off").ToString());

            Assert.Equal(piKeyboardWedge.WEDGE_ACTIVEX_SIMULATOR, edit(e, "keyboardWedge", piKeyboardWedge.WEDGE_ACTIVEX_SIMULATOR).ToString());
            // Turning the wedge off keeps the device that was picked just before.
            piKeyboardWedge kw = (piKeyboardWedge)edit(e, "keyboardWedge", piKeyboardWedge.WEDGE_OFF);
            Assert.False(kw.enabled);
            Assert.Equal(piKeyboardWedge.WEDGE_ACTIVEX_SIMULATOR, kw.device);

            piDevice d = new piDevice();
            // A new device starts with archiving off, and choosing On gives the default Daily at
            // 0:00.
            Assert.Equal("Off", d.archive.ToString());
            Assert.Equal("Daily : 0:00", edit(d, "archive", "On").ToString());
            ((piArchiveOn)d.archive).time = 1230;
            // Choosing On again over an existing On value keeps its time, so 1230 shows as 12:30
            // instead of going back to 0:00.
            Assert.Equal("Daily : 12:30", edit(d, "archive", "On").ToString());
            Assert.IsType<piArchiveOff>(edit(d, "archive", "Off"));

            // Each data source or connection item yields an instance of its own class.
            Assert.IsType<piDataSourceTCPIP>(edit(d, "dataSource", piDataSource.DATA_SOURCE_TCPIP));
            Assert.IsType<piDataSourceCacheDirectory>(edit(d, "dataSource", piDataSource.DATA_SOURCE_CACHE_DIRECTORY));
            Assert.IsType<piConnectionFixedTCPIP>(edit(d, "connectionType", piConnection.CT_FIXED_TCPIP));
            // The file type editor hands back the shared BINARY instance, found from its fType
            // text.
            Assert.Same(piFileType.BINARY, edit(new piDataSourceCacheDirectory(), "fileType", piFileType.BINARY.fType));
        }

        [Fact]
        public void EnvironmentXmlReadsBackTheSameValues()
        {
            piEnvironment e = new piEnvironment();
            e.dbDirectory = "/tmp/db/";
            e.gatewayID = Guid.NewGuid();
            e.lockedDeviceID = "COM1";
            e.locked = true;
            e.statusConnected = Color.Green;
            e.statusError = Color.FromArgb(128, 10, 20, 30);
            e.gatewayName = "Gateway 1";
            e.checkFrequency = 300;
            e.stableCount = 5;
            e.screenUpdateFrequency = 2000;
            e.screenShow = true;
            e.screenSize = piEnvironment.SCREEN_SIZE_480_800;
            e.laserManage = new piLaserManage { enabled = true, column = 3 };
            e.keyboardWedge = new piKeyboardWedge { enabled = true, device = piKeyboardWedge.WEDGE_ACTIVEX_SIMULATOR };
            e.pingFrequency = 40;
            e.pingPort = 4001;

            piEnvironment r = new piEnvironment();
            // ToXML writes e under the root, and FromXML reads that element into the fresh r.
            r.FromXML(toXML((xd, root) => e.ToXML(ref xd, ref root)));
            // Every grid property of the two objects is compared by its string form, with the
            // property name as the failure message.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(e))
                Assert.True(Convert.ToString(pd.GetValue(e)) == Convert.ToString(pd.GetValue(r)), pd.Name);
            Assert.Equal(e.dbDirectory, r.dbDirectory);
            Assert.Equal(e.gatewayID, r.gatewayID);
            Assert.Equal(e.statusError, r.statusError);
            // The laser column is checked directly, since the string comparison above need not
            // cover it.
            Assert.Equal(3, r.laserManage.column);
        }

        [Fact]
        public void ArchivesConnectionsAndFileTypesReadBackWhatTheyWrite()
        {
            // Archives stream to and from a string rather than XML; a time of 1730 reads back and
            // shows as 17:30.
            piArchiveOn on = new piArchiveOn { when = piArchive.WHEN_WEEKLY, time = 1730 };
            piArchiveOn onBack = new piArchiveOn();
            onBack.StreamFromString(on.StreamToString());
            Assert.Equal("Weekly : 17:30", onBack.ToString());
            Assert.Equal(piArchive.ARCHIVE_TYPE_ON, onBack.type);
            piArchiveOff offBack = new piArchiveOff();
            offBack.StreamFromString(new piArchiveOff().StreamToString());
            // An archive that is off reads back with the off type.
            Assert.Equal(piArchive.ARCHIVE_TYPE_OFF, offBack.type);

            piConnectionFixedTCPIP tcp = new piConnectionFixedTCPIP { port = 4001, ipAddress = "127.0.0.1" };
            piConnectionFixedTCPIP tcpBack = new piConnectionFixedTCPIP();
            // Each connection reads back its own fields from the element it wrote.
            tcpBack.FromXML(toXML((xd, root) => tcp.ToXML(ref xd, ref root)));
            Assert.Equal(4001, tcpBack.port);
            Assert.Equal("127.0.0.1", tcpBack.ipAddress);
            piConnectionVirtualPort vp = new piConnectionVirtualPort { comPort = "/dev/pts/3" };
            piConnectionVirtualPort vpBack = new piConnectionVirtualPort();
            vpBack.FromXML(toXML((xd, root) => vp.ToXML(ref xd, ref root)));
            Assert.Equal("/dev/pts/3", vpBack.comPort);

            piFileType ft = new piFileType { fType = piFileType.FILE_TYPE_ALL };
            piFileType ftBack = new piFileType();
            ftBack.FromXML(toXML((xd, root) => ft.ToXML(ref xd, ref root)));
            Assert.Equal(piFileType.FILE_TYPE_ALL, ftBack.fType);

            // filter keeps names whose extension is listed and replaces the array passed by ref:
            // of a.lst, b.txt and c.xml, only b.txt is dropped.
            piFileTypeFiltered ff = new piFileTypeFiltered { filterList = new[] { ".lst", ".xml" } };
            piFileTypeFiltered ffBack = new piFileTypeFiltered();
            ffBack.FromXML(toXML((xd, root) => ff.ToXML(ref xd, ref root)));
            Assert.Equal(new[] { ".lst", ".xml" }, ffBack.filterList);
            string[] files = { "a.lst", "b.txt", "c.xml" };
            ffBack.filter(ref files);
            Assert.Equal(new[] { "a.lst", "c.xml" }, files);
        }

        [Fact]
        public void TranslatorsReadBackTheirXmlAndCutTokens()
        {
            gwTranslatorDelimited td = new gwTranslatorDelimited { name = "d", index = 2 };
            td.delimiter.Add("|");
            gwTranslatorDelimited tdBack = new gwTranslatorDelimited();
            // The translators' fromXML is given the root, which is the parent of the element toXML
            // wrote.
            tdBack.fromXML(toXML((xd, root) => td.toXML(ref xd, ref root)).ParentNode);
            Assert.Equal("d", tdBack.name);
            // After reading back, "#pi#" comes ahead of the "|" that was added.
            Assert.Equal(new[] { "#pi#", "|" }, tdBack.delimiter.ToArray());
            // Either delimiter splits " a#pi#b|c " into a, b and c, and index 2 picks "c" without
            // the surrounding spaces. The text "a" has no third token, so its result is empty.
            Assert.Equal("c", tdBack.getToken(" a#pi#b|c "));
            Assert.Equal("", tdBack.getToken("a"));

            gwTranslatorFixed tf = new gwTranslatorFixed { name = "f", index = 3, itemLength = 4 };
            gwTranslatorFixed tfBack = new gwTranslatorFixed();
            tfBack.fromXML(toXML((xd, root) => tf.toXML(ref xd, ref root)).ParentNode);
            Assert.Equal(3, tfBack.index);
            Assert.Equal(4, tfBack.itemLength);
            // index is a character offset and itemLength a width: from "abcdefghij", offset 3 for
            // 4 characters gives "defg".
            Assert.Equal("defg", tfBack.getToken("abcdefghij"));
        }

        [Fact]
        public void LookupsFindByIdAndNameAndOrdersAreTracked()
        {
            piTranslatorCollection tc = bralaVo.bralaVo.pGateway.translators;
            tc.Add(new piTranslator { id = 7, name = "seven" });
            // Constructing by id looks the name up in the gateway's translator collection filled
            // just above.
            Assert.Equal("seven", new piTranslator(7).name);
            // A miss gives "" when looking up a name and -1 when looking up an id.
            Assert.Equal("", tc.nameFromID(8));
            Assert.Equal(7, tc.idFromName("seven"));
            Assert.Equal(-1, tc.idFromName("eight"));

            piDevice.currentDevice = new piDevice();
            piDevice.currentDevice.templates = new piTemplateCollection();
            // Id 0 maps to the shared NO_TEMPLATE object.
            Assert.Same(piTemplate.NO_TEMPLATE, piTemplate.fromID(0));
            piTemplate a = piTemplate.fromName("a.lst");
            // fromName returns the same template for a name already seen and a template with a new
            // id for a new name; fromID then finds a template again by that id.
            Assert.Same(a, piTemplate.fromName("a.lst"));
            Assert.NotEqual(a.id, piTemplate.fromName("b.lst").id);
            Assert.Same(a, piTemplate.fromID(a.id));
            piTemplate t = new piTemplate();
            // A template element read in with translatorID 7 takes the name of translator 7 as its
            // text.
            t.fromXML(toXML((xd, root) => { XmlNode n = xd.CreateElement("template"); n.InnerXml = "<name>x</name><translatorID>7</translatorID>"; root.AppendChild(n); }));
            Assert.Equal("seven", t.ToString());

            // An order without a file name, and text that isn't XML, both give null rather than
            // throwing.
            Assert.Null(piXMLOrder.fromXMLString("<xmlOrder/>"));
            Assert.Null(piXMLOrder.fromXMLString("not xml"));
            piXMLOrder.orders.Add(piXMLOrder.fromXMLString("<xmlOrder><xmlFilename>/a/b.xml</xmlFilename></xmlOrder>"));
            piXMLOrder.orders.Add(new piXMLOrder("c.xml"));
            // Only the file name is kept from the path /a/b.xml.
            Assert.Equal("b.xml", piXMLOrder.orders[0].xmlFilename);
            piXMLOrder.setOrderReceived("b.xml");
            // Marking one of the two orders received is not enough; the check passes once both are
            // marked.
            Assert.False(piXMLOrder.isAllOrdersReceived());
            piXMLOrder.setOrderReceived("c.xml");
            Assert.True(piXMLOrder.isAllOrdersReceived());
        }
    }
}
