/*
 * Reads a serial line on a background thread into a piBuffer. It also runs a singleton manager
 * that opens one such line per device, with a thread of its own for each. That thread first hands
 * every whole message read to receive, then sends at most one message from the device's queue, and
 * sleeps briefly only when nothing was sent. The clients list is guarded by one lock, and callers
 * that walk the devices use a copied snapshot. A closed line ends its thread, which removes the
 * client and marks the device disconnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace bralaVo
{
    #region piComPort
    // a serial line read on a thread of its own into a piBuffer, out of which piComMessages are taken
    public class piComPort
    {
        public const int READ_TIMEOUT_MS = 100;

        private SerialPort serialPort;
        private Stream stream;
        private Thread threadRead;
        private piBuffer rbuf = new piBuffer();
        private volatile bool closed;

        public piComPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
        {
            serialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            serialPort.Handshake = handshake;
            // Makes Read throw TimeoutException after 100 ms without data, so the read loop can
            // check the closed flag again.
            serialPort.ReadTimeout = READ_TIMEOUT_MS;

            try
            {
                serialPort.Open();
                stream = serialPort.BaseStream;
            }
            catch (IOException) when (portName.StartsWith("/"))
            {
                // a pseudo-terminal (a socat pty) has no modem lines, which Mono's SerialPort sets
                // on open: the line is read and written as the file it is
                serialPort = null;
                // A buffer size of 1 turns FileStream buffering off, so bytes pass straight
                // through. Only paths starting with a slash get this fallback; other open failures
                // reach the caller.
                stream = new FileStream(portName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            }

            // The thread starts only after stream is set, so readThread always has a stream to
            // read.
            threadRead = new Thread(readThread);
            threadRead.IsBackground = true;
            threadRead.Start();
        }

        private void readThread()
        {
            byte[] buf = new byte[4096];

            while (!closed)
            {
                int n;

                try
                {
                    // A timeout just loops again. Any other exception, or a read of zero bytes,
                    // ends the loop and closes the line.
                    n = stream.Read(buf, 0, buf.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }

                if (n <= 0)
                    break;

                // Only the n bytes read are copied, because buf is reused on the next read.
                byte[] data = new byte[n];
                Array.Copy(buf, data, n);
                rbuf.add(data);
            }

            // the line is gone
            Close();
        }

        public bool IsOpen
        {
            // Turns false once Close has run, including when the read thread ends.
            get { return !closed; }
        }

        public int bytesAvailable
        {
            get { return rbuf.count; }
        }

        public void write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        // the first whole message in the bytes read so far; null when there is none yet
        public piComMessage checkMessage()
        {
            // Nothing is removed from the buffer, so repeated calls return the same message.
            return piComMessage.checkForMessage(ref rbuf);
        }

        // the same, taken out of the bytes read together with anything before it
        public piComMessage readMessage()
        {
            piComMessage pcm = piComMessage.checkForMessage(ref rbuf);

            if (pcm != null)
            {
                byte[] frame = pcm.data;
                byte[] all = rbuf.getData(0, rbuf.count);

                // Looks for the first place the message's bytes appear in the buffer and removes
                // everything up to their end, leading bytes included. For example, 5 stray bytes
                // followed by a 10-byte frame give i = 5 and removeData(0, 15).
                for (int i = 0; i + frame.Length <= all.Length; i++)
                {
                    int j = 0;
                    while (j < frame.Length && all[i + j] == frame[j])
                        j++;

                    if (j == frame.Length)
                    {
                        rbuf.removeData(0, i + frame.Length);
                        break;
                    }
                }
            }

            return pcm;
        }

        public void Close()
        {
            // Calling Close again does nothing. The flag is set before the port or file is closed,
            // so the read loop stops, and errors from closing are ignored.
            if (closed)
                return;

            closed = true;

            try
            {
                if (serialPort != null)
                    serialPort.Close();
                else
                    stream.Close();
            }
            catch (Exception)
            {
            }
        }
    }
    #endregion

    #region piSocketManager
    // the devices on COM ports: each one's serial line, with the messages in handed to the device and
    // the device's queue sent out
    public class piSocketManager
    {
        public const int LOOP_TIMEOUT_MS = 5;

        /// <summary>
        /// One manager for the whole process, created when the type is first used.
        /// </summary>
        private static piSocketManager _instance = new piSocketManager();

        public static piSocketManager instance()
        {
            return _instance;
        }

        private class comPortClient
        {
            public piDevice device;
            public piComPort port;
            public Thread thread;
        }

        private object lockClients = new object();

        private List<comPortClient> clients = new List<comPortClient>();

        // released by the test cycle (piDevice.manageTests) for whatever waits on its steps
        public SemaphoreSlim testSemaphore = new SemaphoreSlim(0);

        /// <summary>
        /// Writes to the debug output when echo is set, and to the event log when eventLog is set.
        /// </summary>
        public static void logText(bool echo, string text, bool eventLog)
        {
            if (echo)
                bralaVo.Debug(text);

            if (eventLog)
                bralaVoEventLogs.instance().add(text);
        }

        public bool comPortClientExists(string comPort)
        {
            lock (lockClients)
            {
                return clients.Exists(c => c.device.comPort == comPort);
            }
        }

        // opens the device's serial port with its settings and starts moving its messages
        public void AddcomPortClient(piDevice pd)
        {
            comPortClient c = new comPortClient();
            c.device = pd;

            try
            {
                // Parity, stop bits and handshake are stored as text and must be enum member
                // names. A bad name or a failed open is recorded on the device, which stays
                // disconnected, and no client is added.
                c.port = new piComPort(pd.comPort, pd.baudRate,
                    (Parity)Enum.Parse(typeof(Parity), pd.parity), pd.dataBits,
                    (StopBits)Enum.Parse(typeof(StopBits), pd.stopBits),
                    (Handshake)Enum.Parse(typeof(Handshake), pd.handshake));
            }
            catch (Exception e)
            {
                pd.errorString = pd.comPort + ": " + e.Message;
                pd.connected = false;
                pd.logText(true, pd.errorString, true);
                return;
            }

            // The device is marked connected before its thread starts.
            pd.connected = true;
            pd.logText(true, "opened " + pd.comPort, false);

            lock (lockClients)
            {
                clients.Add(c);
            }

            c.thread = new Thread(manageClient);
            c.thread.IsBackground = true;
            c.thread.Start(c);
        }

        private void manageClient(object o)
        {
            comPortClient c = (comPortClient)o;
            piDevice pd = c.device;

            try
            {
                // Each pass drains all whole messages first and then sends at most one queued
                // message. A pass that sent something does not sleep, so a full queue goes out
                // back to back.
                while (c.port.IsOpen)
                {
                    piComMessage pcm;

                    while ((pcm = c.port.readMessage()) != null)
                    {
                        receive(c, pcm);
                    }

                    pcm = pd.getMessageFromQ();

                    if (pcm != null && c.port.IsOpen)
                    {
                        c.port.write(pcm.data);
                        // Taken off the queue only after the write returned. A write that throws
                        // leaves it queued and ends this thread through the catch.
                        pd.removeMessageFromQ(pcm);
                        pd.logText(true, "-> " + pcm.type + " " + pcm.content, false);

                        // after closing the connection the line is done with
                        if (pcm.type == piComMessage.MessageType.CLOSE_CONNECTION)
                            c.port.Close();
                    }
                    else
                    {
                        Thread.Sleep(LOOP_TIMEOUT_MS);
                    }
                }
            }
            catch (Exception e)
            {
                pd.logText(true, pd.comPort + ": " + e.Message, true);
                c.port.Close();
            }

            // Removing the client lets comPortClientExists report false, so the port can be added
            // again.
            lock (lockClients)
            {
                clients.Remove(c);
            }

            pd.connected = false;
            pd.logText(true, "closed " + pd.comPort, false);
        }

        private void receive(comPortClient c, piComMessage pcm)
        {
            piDevice pd = c.device;

            pd.logText(true, "<- " + pcm.type + " " + pcm.content, false);

            switch (pcm.type)
            {
                case piComMessage.MessageType.HEARTBEAT:
                    // A slide count is taken only when its trimmed text parses as a ushort.
                    // Otherwise the previous count and flag stay as they were.
                    pd.receivedKeepAlive = true;
                    break;

                case piComMessage.MessageType.GET_SLIDE_COUNT:
                    ushort count;
                    if (ushort.TryParse(pcm.content.Trim(), out count))
                    {
                        pd.countResult = count;
                        pd.countResultFlag = true;
                    }
                    break;
            }

            // Every message also goes to the device's own handler, including the types handled
            // above.
            pd.handleIncomingMessage(pcm);

            // the device closed the connection
            if (pcm.type == piComMessage.MessageType.CLOSE_CONNECTION)
                c.port.Close();
        }

        // a message from a device object for its line; logged, and sent while the line is up
        public void receiveFromDevice(piDevice pd, piComMessage pcm)
        {
            bralaVoEventLogs.instance().receiveFromDevice(pd, pcm);

            // Messages for a disconnected device are logged but not queued.
            if (pd.connected)
                populateMessageQ(pd, pcm);
        }

        public void populateMessageQ(piDevice pd, piComMessage pcm)
        {
            pd.sendMessage(pcm);
        }

        public bool deviceHasHoppers(piDevice pd)
        {
            return !string.IsNullOrEmpty(pd.hopperToken);
        }

        private piDevice[] clientDevices()
        {
            lock (lockClients)
            {
                // The array is a copy, so callers loop without holding the lock.
                return clients.ConvertAll(c => c.device).ToArray();
            }
        }

        // forgets the counts the devices gave
        public void clearResults()
        {
            foreach (piDevice pd in clientDevices())
            {
                pd.countResult = 0;
                pd.countResultFlag = false;
            }
        }

        // sends each device the files in its cache and takes them out of it
        public void processFiles()
        {
            // Set even when there are no devices or no files.
            piFile24Test.instance().doTest = true;

            foreach (piDevice pd in clientDevices())
            {
                // The cache folder is found by the device id, or by its identity when the id is
                // null.
                string dir = piFiles.pathCacheSync(pd.id ?? pd.identity);

                if (!Directory.Exists(dir))
                    continue;

                foreach (string file in Directory.GetFiles(dir))
                {
                    // Queued through populateMessageQ, which, unlike receiveFromDevice, does not
                    // check connected. Each file's whole text is one message, and the file is
                    // deleted once it is queued.
                    populateMessageQ(pd, new piComMessage((ushort)PIM.XML_FILE, File.ReadAllText(file)));
                    pd.totalSlidesSent++;
                    File.Delete(file);
                }
            }
        }
    }
    #endregion
}
