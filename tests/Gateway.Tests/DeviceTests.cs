/*
 * Runs piDevice over a serial link made from a pseudo-terminal pair that socat creates in a
 * temporary folder, with the gateway on one end and a peer thread in the test on the other. The
 * peer logs the type of every message it reads and, unless muted, answers heartbeats and slide
 * count requests, taking the counts from a queue. Tests start devices on the gateway's end and
 * wait on the peer's log or on device fields. Dispose stops every started device before stopping
 * the peer, killing socat and restoring the data paths. Two further tests cover device XML round
 * trips and connection type names without any port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using bralaVo;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// A device on a COM port: the gateway's end of a socat pty pair, a peer here on the other end.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid());
        /// <summary>
        /// The static paths are saved so Dispose can restore them after the constructor points them
        /// into the temporary folder.
        /// </summary>
        private readonly string pathData = piFiles.PATH_DATA, pathDevices = piFiles.PATH_DEVICES, pathTest = piFiles.PATH_TEST;
        private readonly Process socat;
        private readonly List<piDevice> started = new List<piDevice>();
        private Thread peerThread;
        /// <summary>
        /// Set by Dispose on the test thread and read by the peer thread, hence volatile.
        /// </summary>
        private volatile bool peerStop;
        private piComPort peer;

        // what the peer got, and how it answers
        private readonly List<ushort> got = new List<ushort>();
        /// <summary>
        /// While true, the peer still logs each message but answers none.
        /// </summary>
        private volatile bool mute;
        /// <summary>
        /// Answers to slide count requests, in order; the last one keeps being repeated.
        /// </summary>
        private readonly Queue<string> counts = new Queue<string>();

        public DeviceTests()
        {
            Directory.CreateDirectory(dir);
            piFiles.PATH_DATA = dir + "/";
            piFiles.PATH_DEVICES = Path.Combine(dir, "Devices");
            piFiles.PATH_TEST = Path.Combine(dir, "testData");
            // raw,echo=0 keeps the ptys from altering or echoing bytes, and the gw and peer links
            // give the two ends fixed paths, which the constructor waits up to five seconds for.
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + dir + "/gw pty,raw,echo=0,link=" + dir + "/peer") { UseShellExecute = false });
            Assert.True(SpinWait.SpinUntil(() => File.Exists(dir + "/gw") && File.Exists(dir + "/peer"), 5000));
        }

        public void Dispose()
        {
            // Each device is told to quit its test loop, closed, and given ten seconds to stop
            // before the peer port and socat go away.
            foreach (piDevice pd in started)
            {
                pd.quitTest = true;
                pd.close();
                Assert.True(SpinWait.SpinUntil(() => !pd.isRunning, 10000));
            }
            peerStop = true;
            if (peerThread != null)
                Assert.True(peerThread.Join(2000));
            if (peer != null)
                peer.Close();
            socat.Kill();
            socat.WaitForExit();
            piDevice.currentDevice = null;
            piFiles.PATH_DATA = pathData;
            piFiles.PATH_DEVICES = pathDevices;
            piFiles.PATH_TEST = pathTest;
            Directory.Delete(dir, true);
        }

        private void startPeer()
        {
            peer = new piComPort(dir + "/peer", 9600, Parity.None, 8, StopBits.One, Handshake.None);
            // Polls for whole messages, sleeping 5 ms when none is ready; the log is locked
            // because tests read it from their own thread.
            peerThread = new Thread(() =>
            {
                while (!peerStop)
                {
                    piComMessage pcm = peer.readMessage();
                    if (pcm == null)
                    {
                        Thread.Sleep(5);
                        continue;
                    }
                    lock (got)
                        got.Add(pcm.type);
                    if (mute)
                        continue;
                    // A slide count request gets the head of counts, dequeued only while another
                    // entry remains, so with "7" then "65535" queued the answers are 7, 65535,
                    // 65535 and so on.
                    if (pcm.type == piComMessage.MessageType.HEARTBEAT)
                        send(new piComMessage(piComMessage.MessageType.HEARTBEAT));   // an 18-byte frame
                    else if (pcm.type == piComMessage.MessageType.GET_SLIDE_COUNT)
                        lock (counts)
                            send(new piComMessage(piComMessage.MessageType.GET_SLIDE_COUNT, counts.Count > 1 ? counts.Dequeue() : counts.Peek()));
                }
            });
            peerThread.Start();
        }

        private void send(piComMessage pcm)
        {
            peer.write(pcm.data);
        }

        /// <summary>
        /// Counts logged messages of one type under the same lock the peer writes with.
        /// </summary>
        private int gotCount(ushort type)
        {
            lock (got)
                return got.FindAll(t => t == type).Count;
        }

        /// <summary>
        /// The test expects start to have opened the port by the time it returns.
        /// </summary>
        private piDevice startDevice()
        {
            piDevice pd = new piDevice(piConnection.COM_PORT);
            pd.comPort = dir + "/gw";
            started.Add(pd);
            pd.start();
            Assert.True(pd.connected);
            return pd;
        }

        [Fact]
        public void ComPortDeviceKeepsAliveTakesAcceptAndCloses()
        {
            startPeer();
            piDevice pd = startDevice();

            // a second keep-alive comes only after the first one's answer was taken
            Assert.True(SpinWait.SpinUntil(() => gotCount(piComMessage.MessageType.HEARTBEAT) >= 2, (piDevice.TIMEOUT_SEND_KEEP_ALIVE_SECONDS * 2 + 10) * 1000));
            Assert.True(pd.isRunning);
            Assert.True(pd.connected);

            // The padded reject with surrounding blanks and a line break is still expected to
            // yield REJECTED.
            send(new piComMessage(piComMessage.MessageType.ACK, piComMessage.ACCEPT));
            Assert.True(SpinWait.SpinUntil(() => pd.acceptResult == piComMessage.ACCEPTED, 3000));
            send(new piComMessage(piComMessage.MessageType.ACK, " " + piComMessage.REJECT + "\r\n"));
            Assert.True(SpinWait.SpinUntil(() => pd.acceptResult == piComMessage.REJECTED, 3000));

            // close is expected to send exactly one CLOSE_CONNECTION, end the device thread and
            // remove the port from the socket manager.
            pd.close();
            Assert.True(SpinWait.SpinUntil(() => !pd.isRunning, 6000));
            Assert.Equal(1, gotCount(piComMessage.MessageType.CLOSE_CONNECTION));
            Assert.False(pd.connected);
            Assert.False(piSocketManager.instance().comPortClientExists(pd.comPort));
        }

        [Fact]
        public void SilentPeerTimesTheKeepAliveOutAndTheDeviceCloses()
        {
            startPeer();
            // Muted before the device starts, so even its first heartbeat goes unanswered.
            mute = true;
            piDevice pd = startDevice();

            // Within one keep-alive period plus six seconds the device gives up, having sent one
            // heartbeat and one close message and set closeConnectionSent.
            Assert.True(SpinWait.SpinUntil(() => !pd.isRunning, (piDevice.TIMEOUT_SEND_KEEP_ALIVE_SECONDS + 6) * 1000));
            Assert.Equal(1, gotCount(piComMessage.MessageType.HEARTBEAT));
            Assert.Equal(1, gotCount(piComMessage.MessageType.CLOSE_CONNECTION));
            Assert.True(pd.closeConnectionSent);
            Assert.False(pd.connected);
        }

        [Fact]
        public void ManageTestsAsksForCountsStoresThemAndStopsOnQuitTest()
        {
            // The peer answers 7 to the first request and 65535 to every later one.
            counts.Enqueue("7");
            counts.Enqueue("65535");
            Directory.CreateDirectory(piFiles.PATH_TEST);
            // A file in the test folder, which is expected to reach the peer as exactly one
            // XML_FILE message.
            File.WriteAllText(Path.Combine(piFiles.PATH_TEST, "sample.xml"), "<slide/>");
            startPeer();
            piDevice pd = startDevice();

            // manageTests runs on its own thread until quitTest is set, and Join then checks that
            // it ends within ten seconds.
            Thread tests = new Thread(pd.manageTests);
            tests.Start();
            Assert.True(SpinWait.SpinUntil(() => pd.countResult == 7, 10000));
            Assert.Equal(1, gotCount((ushort)PIM.XML_FILE));   // the sample went from the cache to the printer
            Assert.True(SpinWait.SpinUntil(() => pd.countResult == 65535, 10000));
            // At least two requests must have been made, since the stored count moved from 7 to
            // 65535.
            Assert.True(gotCount(piComMessage.MessageType.GET_SLIDE_COUNT) >= 2);

            pd.quitTest = true;
            Assert.True(tests.Join(10000));
        }

        [Fact]
        public void PortThatDoesNotOpenLeavesTheDeviceDisconnectedAndItsThreadEnds()
        {
            piDevice pd = new piDevice(piConnection.COM_PORT);
            // A path with no pty behind it, so the port cannot open.
            pd.comPort = dir + "/none";
            started.Add(pd);
            pd.start();

            // start is expected to return with connected false and an errorString naming the port,
            // and then to let the thread end by itself.
            Assert.False(pd.connected);
            Assert.Contains("none", pd.errorString);
            Assert.True(SpinWait.SpinUntil(() => !pd.isRunning, 5000));
        }

        [Fact]
        public void VirtualPortConnectionSendsAndReadsOverItsComPort()
        {
            // The USB type is a virtual port, here placed on the gateway's pty end; checkMessage
            // with nothing pending is expected to return null and leave the connection open.
            piConnectionVirtualPort usb = (piConnectionVirtualPort)piConnection.fromName(piConnection.CT_USB);
            usb.comPort = dir + "/gw";
            // Opened directly, without startPeer, so nothing answers and the test reads the peer's
            // messages itself; Dispose still closes it.
            peer = new piComPort(dir + "/peer", 9600, Parity.None, 8, StopBits.One, Handshake.None);

            Assert.Null(usb.checkMessage());
            Assert.True(usb.connected);
            Assert.True(usb.sendMessage(new piComMessage(piComMessage.MessageType.PING_DEVICE, "ping")));
            piComMessage got = null;
            Assert.True(SpinWait.SpinUntil(() => (got = peer.readMessage()) != null, 3000));
            Assert.Equal("ping", got.content);

            send(new piComMessage(piComMessage.MessageType.PING_DEVICE));
            send(new piComMessage(piComMessage.MessageType.ACK, piComMessage.ACCEPT));
            // Both frames are waiting together. checkMessage shows the first without removing it,
            // since readMessage then returns it again, followed by the ACK and then null.
            Assert.True(SpinWait.SpinUntil(() => usb.bytesAvailable == 18 + 24, 3000));
            Assert.Equal(piComMessage.MessageType.PING_DEVICE, usb.checkMessage().type);
            Assert.Equal(piComMessage.MessageType.PING_DEVICE, usb.readMessage().type);
            Assert.Equal(piComMessage.ACCEPT, usb.readMessage().content);
            Assert.Null(usb.readMessage());

            usb.close();
            Assert.False(usb.connected);
        }

        [Fact]
        public void DeviceXmlRoundTrips()
        {
            // Every serialised field is set to a non-default value; handshake and data bits are
            // left alone and must come back as None and 8.
            piDevice pd = new piDevice(piConnection.COM_PORT);
            pd.comPort = "/dev/ttyS3";
            pd.baudRate = 19200;
            pd.parity = Parity.Even.ToString();
            pd.stopBits = StopBits.Two.ToString();
            pd.enabled = true;
            pd.hopperToken = "H1";
            pd.process = "Grossing";
            pd.deviceType = piDevice.DEVICE_TYPE_NAME_HUB;
            pd.archive = new piArchive(true);
            pd.dataSource = new piDataSource() { type = piDataSource.DATA_SOURCE_TCPIP };

            piDevice back = new piDevice();
            // Round trip through StreamToString and StreamFromString into a fresh device.
            back.StreamFromString(pd.StreamToString());

            // The restored device takes its Name and id from the original's identity.
            Assert.Equal(pd.identity, back.Name);
            Assert.Equal(pd.identity, back.id);
            Assert.Equal(piConnection.COM_PORT, (string)back.connectionType);
            Assert.Equal(pd.ToString(), back.ToString());
            Assert.Equal("Even|Two|None|8", back.parity + "|" + back.stopBits + "|" + back.handshake + "|" + back.dataBits);
            Assert.True(back.enabled);
            Assert.Equal("H1", back.hopperToken);
            Assert.Equal("Grossing", back.process);
            Assert.Equal(piDevice.DEVICE_TYPE_NAME_HUB, back.deviceType);
            // An archive built with true reads back as On, and a data source with no translator
            // set gets NO_TRANSLATOR.
            Assert.Equal("On", back.archive.ToString());
            Assert.Equal(piDataSource.DATA_SOURCE_TCPIP, back.dataSource.type);
            Assert.Equal(piTranslator.NO_TRANSLATOR.id, back.dataSource.translator.id);
        }

        [Fact]
        public void ConnectionsConvertToAndFromTheirTypeNames()
        {
            // COM_PORT converts to a piConnectionVirtualPort, while the fixed TCP/IP and Bluetooth
            // names give their own classes.
            piConnection pc = piConnection.COM_PORT;
            Assert.IsType<piConnectionVirtualPort>(pc);
            Assert.IsType<piConnectionFixedTCPIP>(piConnection.fromName(piConnection.CT_FIXED_TCPIP));
            Assert.IsType<piConnectionBluetooth>((piConnection)piConnection.CT_BLUETOOTH);
            // A null connection converts to a null string, and a name with no class of its own,
            // such as Serial2, keeps its text.
            Assert.Null((string)(piConnection)null);

            piConnection other = "Serial2";
            Assert.Equal("Serial2", (string)other);

            string s;
            // A new device's connection type is expected to hit the COM port case.
            switch (new piDevice().connectionType)
            {
                case piConnection.AUTO: s = "auto"; break;
                case piConnection.COM_PORT: s = "com"; break;
                default: s = "other"; break;
            }
            Assert.Equal("com", s);
        }
    }
}
