/*
 * Drives the gateway's TCP/IP device link against a TcpListener in the test that acts as the
 * device, and also checks the serial message encoding used on COM ports. The constructor sends
 * output files and the local database into a temporary folder, empties the device list and points
 * the server URL at the listener's port, so connectToServer dials this process. Tests build frames
 * with the frame helper, write them from the accepted socket, and wait for their effects on disk
 * and in the database. readFrame reads replies back and checks their sums, and Dispose closes the
 * sockets, waits for every device thread to end, then restores the static settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using bralaVo;
using Xunit;

namespace Gateway.Tests
{
    /// <summary>
    /// Save and Connect over TCP/IP (a TcpListener here plays the device) and the frame rules it rests on.
    /// </summary>
    public class DeviceLinkTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "link-" + Guid.NewGuid());
        private readonly string outputDir = bralaVo.bralaVo.OUTPUT_DIR;
        private readonly string connectionString = ucViewDatabase.PIDB_CONNECTION_STRING;
        private readonly string url = bralaVo.Properties.Settings.Default.TCPIP_Server_URL;
        private readonly StringCollection deviceList = bralaVo.Properties.Settings.Default.DeviceList;
        /// <summary>
        /// Port 0 lets the system pick a free port; the constructor reads the chosen port back from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Every accepted socket is kept here so that Dispose can close it.
        /// </summary>
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public DeviceLinkTests()
        {
            Directory.CreateDirectory(dir);
            bralaVo.bralaVo.OUTPUT_DIR = Path.Combine(dir, "Output");
            ucViewDatabase.PIDB_CONNECTION_STRING = "Data Source=" + Path.Combine(dir, "pidb.sdf");
            bralaVo.Properties.Settings.Default.DeviceList = new StringCollection();
            listener.Start();
            bralaVo.Properties.Settings.Default.TCPIP_Server_URL = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            // Sockets and listener are closed first, and then each device gets up to ten seconds
            // to stop running before the static list and current device are cleared.
            foreach (TcpClient c in clients)
                c.Close();
            listener.Stop();
            foreach (piDevice d in piDevice.devices.ToArray())
                Assert.True(SpinWait.SpinUntil(() => !d.isRunning, 10000));
            piDevice.devices.Clear();
            piDevice.currentDevice = null;
            bralaVo.bralaVo.OUTPUT_DIR = outputDir;
            ucViewDatabase.PIDB_CONNECTION_STRING = connectionString;
            bralaVo.Properties.Settings.Default.TCPIP_Server_URL = url;
            bralaVo.Properties.Settings.Default.DeviceList = deviceList;
            Directory.Delete(dir, true);
        }

        // piSocket's frame, written here from its reading code
        private static byte[] frame(int type, string members)
        {
            byte[] m = Encoding.ASCII.GetBytes(members);
            // Layout as built here: byte 0 holds the header, bytes 6-9 the members' length most
            // significant first, byte 10 the type, 11-14 the byte sum and 15-18 the XOR of the
            // members. The members start at byte 20 and are followed by four bytes, and all unset
            // bytes stay zero. For members "ab" (97, 98), byte 9 is 2, byte 14 is 195 and byte 18
            // is 3.
            byte[] f = new byte[24 + m.Length];
            f[0] = piComMessage.cmdHeader;
            uint sum = 0, xor = 0;
            // The sum is a uint, so a very long member list wraps around instead of failing.
            foreach (byte b in m) { sum += b; xor ^= b; }
            for (int i = 0; i < 4; i++)
            {
                // Shifts of 24, 16, 8 and 0 take the bytes most significant first, so a length of
                // 300 is stored as 0, 0, 1, 44.
                f[6 + i] = (byte)(m.Length >> (24 - 8 * i));
                f[11 + i] = (byte)(sum >> (24 - 8 * i));
                f[15 + i] = (byte)(xor >> (24 - 8 * i));
            }
            f[10] = (byte)type;
            m.CopyTo(f, 20);
            return f;
        }

        private static byte[] save(string name, string content)
        {
            // A save request's members are the file name, the member delimiter, then the content
            // unchanged, line breaks included.
            return frame((int)piComMessage.Ids.ID_SAVE_REQUEST, name + (char)piComMessage.cmdMemberDelim + content);
        }

        private static byte[] join(params byte[][] parts)
        {
            // Concatenates in argument order, so several frames can go out in a single write.
            return parts.SelectMany(p => p).ToArray();
        }

        private NetworkStream acceptDevice()
        {
            TcpClient c = listener.AcceptTcpClient();
            clients.Add(c);
            return c.GetStream();
        }

        /// <summary>
        /// One Read may return fewer bytes than asked for, so it loops; a return of 0 means the
        /// gateway closed the link and fails the test.
        /// </summary>
        private static byte[] readExactly(NetworkStream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n; )
            {
                int r = s.Read(b, got, n - got);
                Assert.True(r > 0, "the gateway closed the link");
                got += r;
            }
            return b;
        }

        // the next frame the gateway sends that has this type, its members checked against its sums
        private static string readFrame(NetworkStream s, int type)
        {
            // Each read waits at most ten seconds, so a frame that never comes fails with an
            // IOException instead of hanging the run.
            s.ReadTimeout = 10000;
            while (true)
            {
                byte[] head = readExactly(s, 20);
                Assert.Equal(piComMessage.cmdHeader, head[0]);
                // Rebuilds the length from bytes 6-9, then reads the members plus the four bytes
                // that follow them.
                int len = (head[6] << 24) | (head[7] << 16) | (head[8] << 8) | head[9];
                byte[] rest = readExactly(s, len + 4);
                // Compares bytes 11-18 with a fresh encoding of the same members, so a frame of
                // any type must carry correct sums even when it is skipped for not matching the
                // wanted type.
                Assert.Equal(frame(head[10], Encoding.ASCII.GetString(rest, 0, len)).Skip(11).Take(8), head.Skip(11).Take(8));
                if (head[10] == type)
                    return Encoding.ASCII.GetString(rest, 0, len);
            }
        }

        /// <summary>
        /// Waits up to five seconds for the named output file to exist and be non-empty; returns
        /// null on timeout, so the assertion reports the missing file instead of throwing.
        /// </summary>
        private string output(string name)
        {
            string path = Path.Combine(bralaVo.bralaVo.OUTPUT_DIR, name);
            return SpinWait.SpinUntil(() => File.Exists(path) && new FileInfo(path).Length > 0, 5000) ? File.ReadAllText(path) : null;
        }

        [Fact]
        public void SaveAndConnectTakesFilesAndDataLinesAndSendsMessages()
        {
            using (SQLiteConnection conn = new SQLiteConnection(ucViewDatabase.PIDB_CONNECTION_STRING))
            {
                conn.Open();
                // The WIP table is created up front with the columns that the data line and the
                // checks below use.
                new SQLiteCommand("CREATE TABLE WIP (DB_AssetID VARCHAR(255), DB_O_Values VARCHAR(255), DB_TimeStart datetime)", conn).ExecuteNonQuery();
            }

            // Once the listener accepts, connectToServer is expected to leave exactly one device,
            // make it current and report the link online.
            bralaVo.bralaVo.pGateway.connectToServer();
            NetworkStream device = acceptDevice();
            piDevice pd = Assert.Single(piDevice.devices);
            Assert.Same(pd, piDevice.currentDevice);
            Assert.Equal(ConnectionS3000.STATUS_ONLINE, bralaVo.bralaVo.dbConnectionState());

            // two files and a data line in one write
            byte[] sent = join(save("a.txt", "first file"), save("b.txt", "second\r\nfile"),
                frame((int)piComMessage.Ids.ID_DATA_INYO, "A-17|12.5|WIP"));
            // Both files and the data line arrive in one write, so the gateway must split the
            // stream into three frames. The CRLF inside the second file must survive unchanged,
            // and the data line A-17|12.5|WIP is expected to become a WIP row whose value is 12.5.
            device.Write(sent, 0, sent.Length);
            Assert.Equal("first file", output("a.txt"));
            Assert.Equal("second\r\nfile", output("b.txt"));
            Assert.True(SpinWait.SpinUntil(() => bralaVo.bralaVo.getDataSetLocal("WIP", "DB_AssetID = 'A-17'").Tables[0].Rows.Count == 1, 5000));
            Assert.Equal("12.5", bralaVo.bralaVo.getDataSetLocal("WIP", "").Tables[0].Rows[0]["DB_O_Values"]);

            pd.sendMessage(new piComMessage(piComMessage.MessageType.ACK, piComMessage.ACCEPT));
            // The reply is read through readFrame, which skips frames of other types sent in
            // between.
            Assert.Equal(piComMessage.ACCEPT, readFrame(device, piComMessage.MessageType.ACK));

            // the device hangs up: the link goes down
            clients[0].Close();
            // Closing the device's end is expected to clear connected within five seconds and turn
            // the state offline.
            Assert.True(SpinWait.SpinUntil(() => !pd.connected, 5000));
            Assert.Equal(ConnectionS3000.STATUS_OFFLINE, bralaVo.bralaVo.dbConnectionState());
        }

        [Fact]
        public void RefusedConnectionIsReportedAndChangesNothing()
        {
            // With the listener stopped the connection is refused: no device is added and the
            // status text reports the failure.
            listener.Stop();
            bralaVo.bralaVo.pGateway.connectToServer();
            Assert.Empty(piDevice.devices);
            Assert.Null(piDevice.currentDevice);
            Assert.Contains("failed", bralaVo.bralaVo.tsslFile.Text);
        }

        [Fact]
        public void FramesWithBadSumsAreDroppedAndSplitFramesJoined()
        {
            bralaVo.bralaVo.pGateway.connectToServer();
            NetworkStream device = acceptDevice();

            byte[] bad = save("bad.txt", "x");
            // Bumps the low byte of the sum field, so this frame's checksum no longer matches its
            // members.
            bad[14]++;
            byte[] split = save("split.txt", "in two parts");
            // noise (a header byte with a length no frame has), a frame whose sum is wrong, then a frame in two writes
            device.Write(join(new byte[] { 7, 1, 0, 0, 0, 0, 0x7F, 0xFF, 0xFF, 0xFF }, bad, split.Take(15).ToArray()), 0, 10 + bad.Length + 15);
            // The pause lets the gateway take the first part on its own before the rest arrives.
            Thread.Sleep(300);
            device.Write(split, 15, split.Length - 15);

            // Only the frame with correct sums, joined from its two parts, yields a file.
            Assert.Equal("in two parts", output("split.txt"));
            Assert.False(File.Exists(Path.Combine(bralaVo.bralaVo.OUTPUT_DIR, "bad.txt")));
        }

        [Fact]
        public void SerialFramesRoundTripThroughPiBuffer()
        {
            // The serial form is a type plus numbered properties: here a string, a UInt16, and
            // three strings of 251, 104 and 300 characters.
            piComMessage pcm = new piComMessage(piComMessage.MessageType.HEARTBEAT);
            pcm.addProperty(3, "device one");
            pcm.addProperty(33, (ushort)513);
            pcm.addProperty(22, new string('z', 300).Substring(0, 251));
            pcm.addProperty(23, new string('h', 104));
            pcm.addProperty(24, new string('l', 300));
            byte[] good = pcm.data;
            byte[] bad = (byte[])good.Clone();
            // Flips one bit six bytes from the end, so this copy fails its check.
            bad[bad.Length - 6] ^= 0x40;

            piBuffer buf = new piBuffer();
            buf.add(new byte[] { (byte)'p', (byte)'y', 9 });
            buf.add(bad);
            // Three junk bytes followed by the damaged copy yield no message.
            Assert.Null(piComMessage.checkForMessage(ref buf));

            // Once the intact copy is added, checkForMessage returns it with every property as
            // sent. Property 25 was never set and reads back as Point.Empty, and re-encoding gives
            // the same bytes.
            buf.add(good);
            piComMessage got = piComMessage.checkForMessage(ref buf);
            Assert.Equal(piComMessage.MessageType.HEARTBEAT, got.pcType);
            Assert.Equal("device one", got.getPropertyString(3));
            Assert.Equal((ushort)513, got.getPropertyUInt16(33));
            Assert.Equal(251, got.getProperty(22).Length);
            Assert.Equal(104, got.getProperty(23).Length);
            Assert.Equal(300, got.getProperty(24).Length);
            Assert.Equal(System.Drawing.Point.Empty, got.getPropertyPoint(25));
            Assert.Equal(good, got.data);

            // piSocket's view of the same buffer: bytes read are gone
            uint before = buf.size;
            // After these checks the test expects the three junk bytes still to be unread: reading
            // 3 shrinks size by 3 and leaves the damaged copy's first byte at readOff.
            buf.readBytes(3);
            Assert.Equal(before - 3, buf.size);
            Assert.Equal(bad[0], buf.buffer[buf.readOff]);

            // Messages come out in append order, each only once: checkForMessage yields the first,
            // readCommand the second, and then null.
            piComMessageBuffer q = new piComMessageBuffer(2);
            q.append(got);
            q.append(pcm);
            Assert.Same(got, q.checkForMessage());
            Assert.Same(pcm, q.readCommand());
            Assert.Null(q.readCommand());
        }
    }
}
