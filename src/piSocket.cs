/*
 * Runs one framed connection to a device on a dedicated thread that the constructor starts and
 * that loops while the ok flag holds. Received bytes collect in a piBuffer and are cut into frames
 * checked by a sum and an xor of their members. Save requests and data items go straight to the
 * gateway, and every other frame is queued in readCommandBuff and handed to the parent piDevice.
 * Outgoing messages, taken from the device's queue or given to sendCommand, wait in
 * writeCommandBuff and are framed and sent one per pass. Clearing ok, whether from Close, a lost
 * connection, a close message or an exception, ends the loop, after which the socket is closed and
 * the device is marked disconnected.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace bralaVo
{
    #region stateObject Helper Class
    public class stateObject
    {
        public byte[] buff;
        public stateObject() 
        {
        }
    }
    #endregion
    #region piSocket Class
    public class piSocket
    {
        /// <summary>
        /// Size of each receive buffer, and also the largest member length extractReadCommand
        /// accepts; a larger length is treated as a false header.
        /// </summary>
        public const int MAX_BUFF = 100000;

        #region MODE enum
        /// <summary>
        /// SEARCHING scans for a header byte; FOUND_HEADER keeps the parsed messageLength across
        /// calls until the whole frame has arrived.
        /// </summary>
        private enum MODE
        {
            SEARCHING,
            FOUND_HEADER
        }
        #endregion
        #region Public Variables
        public byte[] inBuff;
        /// <summary>
        /// Accumulates received bytes between passes so that a frame split across several receives
        /// can be put back together.
        /// </summary>
        private piBuffer rbuf;
        public byte[] outBuff;
        public int outSent;
        public int bytesAvailable;
        /// <summary>
        /// Guards _ok, which the read/write thread reads and sets while Close and Connected use it
        /// from other threads.
        /// </summary>
        private Object okLock = new Object();
        #endregion
        #region Block Variables and Properties
        private bool _ok;
        private bool ok
        {
            get
            {
                bool tempB;
                lock (okLock)
                {
                    tempB = _ok;
                }
                return tempB;
            }
            set
            {
                lock (okLock)
                {
                    _ok = value;
                }
            }
        }
        #endregion
        #region Private Variables
        private Thread threadReadWrite;
        /// <summary>
        /// Holds the frames that extractReadCommand does not act on itself; the thread drains it
        /// each pass into parentDevice.handleIncomingMessage, and checkForMessage reads from the
        /// same queue.
        /// </summary>
        private piComMessageBuffer readCommandBuff;
        /// <summary>
        /// Holds the messages waiting to go out; sendCommand fills it and the thread empties it one
        /// message per pass.
        /// </summary>
        private piComMessageBuffer writeCommandBuff;
        private piDevice parentDevice;       
        /// <summary>
        /// Holds a MODE value as an int and keeps it between calls, so a header found in one pass
        /// can be completed in a later one.
        /// </summary>
        private int mode;
        /// <summary>
        /// Member byte count read big-endian from bytes 6 to 9 of the current frame's header.
        /// </summary>
        private uint messageLength;
        #endregion Private Variables

        /// <summary>
        /// Held by the thread for its whole loop.
        /// </summary>
        private object lockSocket = new object() ;
        public Socket socket;

        #region Constructor and Destructor
        /// <summary>
        /// Every buffer and the ok flag are set before the thread starts, because readWriteThread
        /// uses them at once. A failure here is only logged, leaving the object without a running
        /// thread.
        /// </summary>
        public piSocket(Socket socket, ref piDevice parentDevice)
        {
            this.socket = socket;
            this.parentDevice = parentDevice;       
            try
            {
                this.rbuf = new piBuffer();
                this.readCommandBuff = new piComMessageBuffer(1000);
                this.writeCommandBuff = new piComMessageBuffer(1000);
                this.messageLength = 0;
                this.outBuff = new byte[MAX_BUFF];
                this.inBuff = new byte[MAX_BUFF];
                this.ok = true;
                this.threadReadWrite = new Thread(new ThreadStart(this.readWriteThread));
                this.threadReadWrite.Name = "Sample Data Thread";
                this.threadReadWrite.Priority = ThreadPriority.Highest;
                this.threadReadWrite.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now + ": Socket(listener) error: " + ex.Message);
            }
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// Consumes at most one byte or one whole frame from rbuf per call, so callers repeat it
        /// until rbuf.size stops changing. Nothing is consumed in SEARCHING mode while fewer than
        /// 10 bytes are buffered, or while a found frame is still incomplete.
        /// </summary>
        public void extractReadCommand()
        {            
            uint m_offset = rbuf.readOff;
            // Ten bytes are needed to reach the four length bytes at offsets 6 to 9.
            if (mode == (int)MODE.SEARCHING && rbuf.size >= 10)
            {
                // Example: a header byte followed, at offsets 6 to 9, by the length bytes 00 00 01
                // 00 gives a messageLength of 256.
                if (rbuf.buffer[m_offset] == piComMessage.cmdHeader)
                {
                    // We've found the header
                    mode = (int)MODE.FOUND_HEADER;
                    // Set our message length
                    messageLength = ((uint)rbuf.buffer[m_offset + 6] << 24) |
                                    ((uint)rbuf.buffer[m_offset + 7] << 16) |
                                    ((uint)rbuf.buffer[m_offset + 8] << 8) |
                                    (uint)rbuf.buffer[m_offset + 9];
                    // no frame is longer than the read buffer: a stray header byte, burn it off
                    if (messageLength > MAX_BUFF)
                    {
                        // Dropping one byte and returning to the search lets a real header later
                        // in the buffer still be found.
                        mode = (int)MODE.SEARCHING;
                        rbuf.readBytes(1);
                    }
                }
                else
                    rbuf.readBytes(1); // Burn off a byte
            }
            // Did we find our header or were we already searched?
            if (mode == (int)MODE.FOUND_HEADER)
            {
                // Do we have enough for the whole  command?
                if (rbuf.size >= piComMessage.cmdFrameLength + messageLength)
                {                   
                    // Grab our membership and calc the sums
                    byte[] members = new byte[messageLength];                    
                    // The received sum and xor are read inside the same lock as the members, so
                    // all three come from the same readOff.
                    uint sum = 0;
                    uint xor32 = 0;
                    lock (rbuf.lockBuffer)
                    {
                        m_offset = rbuf.readOff;
                        // Grab the membership
                        Array.Copy(rbuf.buffer, m_offset + rbuf.INDEX_MEMBERS, members, 0, messageLength);
                        // grab the sums
                        sum =  ((uint)rbuf.buffer[m_offset + rbuf.INDEX_SUM] << 24) |
                                       ((uint)rbuf.buffer[m_offset + rbuf.INDEX_SUM + 1] << 16) |
                                       ((uint)rbuf.buffer[m_offset + rbuf.INDEX_SUM + 2] << 8) |
                                       (uint)rbuf.buffer[m_offset + rbuf.INDEX_SUM + 3];
                        xor32 = ((uint)rbuf.buffer[m_offset + rbuf.INDEX_XOR] << 24) |
                                    ((uint)rbuf.buffer[m_offset + rbuf.INDEX_XOR + 1] << 16) |
                                    ((uint)rbuf.buffer[m_offset + rbuf.INDEX_XOR + 2] << 8) |
                                    (uint)rbuf.buffer[m_offset + rbuf.INDEX_XOR + 3];
                    }

                    // Compute and compare the sums
                    uint sumCmp = 0;                    
                    uint xorCmp = 0;                    
                    // Recomputes both checks over the members: the sum adds the bytes with 32-bit
                    // wraparound and the xor folds them. For members 01 02 03 this gives a sum of
                    // 6 and an xor of 0, which must equal the received 00 00 00 06 and 00 00 00
                    // 00.
                    for (int i = 0; i < messageLength; i++)
                    {
                        sumCmp += members[i];                        
                        xorCmp ^= members[i];                        
                    }

                    if(sum == sumCmp && xor32 == xorCmp)
                    {
                        // They match, grab this guy up and stuff him in the queue
                        mode = (int)MODE.SEARCHING;
                        // The whole frame, header and trailer included, is copied and then
                        // consumed under the lock, so that piComMessage receives exactly one
                        // frame.
                        byte[] frame = new byte[messageLength + piComMessage.cmdFrameLength];
                        lock (rbuf.lockBuffer)
                        {
                            m_offset = rbuf.readOff;
                            Array.Copy(rbuf.buffer, m_offset, frame, 0, messageLength + piComMessage.cmdFrameLength);
                            rbuf.readBytes(messageLength + piComMessage.cmdFrameLength);
                        }
                        piComMessage cmd = new piComMessage((int)(messageLength + piComMessage.cmdFrameLength), frame);

                        // A save request is split at cmdMemberDelim and needs exactly two parts,
                        // which go to the gateway's addOutputFile together with the parent device;
                        // any other part count drops the request.
                        if (cmd.getMessageType() == (int)piComMessage.Ids.ID_SAVE_REQUEST)
                        {
                            string[] cmdTokens = cmd.messageText.Split(new char[] { (char)piComMessage.cmdMemberDelim });                            
                            if (cmdTokens.Length == 2)
                            {
                                parentDevice.parentGateway.addOutputFile(parentDevice, cmdTokens[0], cmdTokens[1]);
                            }
                        }
                        else if (cmd.getMessageType() == (int)piComMessage.Ids.ID_DATA_INYO)
                        {
                            // A data item is split at '|' with empty parts dropped and needs
                            // exactly three parts. The first two select a piData through
                            // piDataFactory and the third is passed with it to addData, so "a|b|c"
                            // gives a, b and c; any other count drops the frame.
                            string[] cmdTokens = cmd.messageText.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            if (cmdTokens.Length == 3)
                            {
                                piData data = piDataFactory.getData(cmdTokens[0], cmdTokens[1]);                             
                                // The data item takes the parent device's colour before it is
                                // handed to the gateway.
                                data.deviceColor = this.parentDevice.deviceColor;
                                parentDevice.parentGateway.addData(data, cmdTokens[2]);
                            }
                        }
                        else readCommandBuff.append(cmd);
                        cmd = null;
                    }
                    else
                    {                        
                        // Dropping only the first byte keeps any header that starts inside the
                        // rejected bytes available to the next search.
                        mode = (int)MODE.SEARCHING;
                        // They did not match, burn off our bytes and reset
                        lock (rbuf.lockBuffer)
                        {
                            rbuf.readBytes(1);                            
                        }
                    }
                    members = null;
                }
            }
        }
        #region Properties
        /// <summary>
        /// False once ok has been cleared, even if the underlying socket still reports that it is
        /// connected.
        /// </summary>
        public bool Connected { get { return (ok && socket.Connected); } }
        public int Available { get { return socket.Available; } }
        #endregion
        #endregion
        #region Thread Functions
        /// <summary>
        /// Each pass processes what the previous pass received, sends one message from the device
        /// queue and one from writeCommandBuff, and then polls for up to 50 ms for new bytes. Any
        /// exception is logged to the gateway's error list and ends the loop.
        /// </summary>
        private void readWriteThread()
        {
            lock (lockSocket)
            {
                bytesAvailable = 0;
                // Stays false until the first send or receive, so nothing is parsed before then;
                // once true it stays true for the life of the thread.
                bool receiveOk = false;
                do
                {
                    try
                    {
                        // Send stuff, then listen for stuff
                        if (socket.Connected)
                        {
                            // bytesAvailable holds the count from the previous pass's Receive, and
                            // the poll step below overwrites it on every pass, so each received
                            // block is written to rbuf only once.
                            if (receiveOk == true && bytesAvailable > 0)
                            {
                                // Stuff that into the read buf
                                rbuf.writeToBuffer(inBuff, 0, bytesAvailable);
                                // Convert the buffer to commands and stuff the queue, as long as frames are left
                                uint left;
                                // Repeats until a call leaves rbuf.size unchanged, which happens
                                // when rbuf holds no complete frame or too few bytes to search.
                                do { left = rbuf.size; extractReadCommand(); } while (rbuf.size != left);
                                // Did we find any data requests?
                                piComMessage msg;
                                // Every queued incoming message goes to the parent device; a
                                // heartbeat also marks the keep-alive before it is handed over.
                                while ((msg = readCommandBuff.checkForMessage()) != null)
                                {
                                    // the parent device handles it; a heartbeat is the keep-alive answer
                                    if (msg.pcType == piComMessage.MessageType.HEARTBEAT)
                                        parentDevice.receivedKeepAlive = true;
                                    parentDevice.handleIncomingMessage(msg);
                                }
                            }
                            // The device's queue goes out through this socket
                            piComMessage queued = parentDevice.getMessageFromQ();
                            // Only one message per pass moves from the device's queue into
                            // writeCommandBuff, and it is removed from that queue after being
                            // appended.
                            if (queued != null)
                            {
                                sendCommand(queued);
                                parentDevice.removeMessageFromQ(queued);
                            }
                            // Anything to send?
                            if (writeCommandBuff.size > 0 && outSent == 0)
                            {
                                // Convert the queue to a buffer
                                piComMessage send = writeCommandBuff.readCommand();
                                if (send != null)
                                {
                                    // Make our output buffer
                                    byte[] outData = new byte[piComMessage.cmdFrameLength + send.getMessageLength()];

                                    // stuff in the header bits
                                    outData[0] = piComMessage.cmdHeader; // header
                                    outData[1] = (byte)'F';    // testing
                                    outData[2] = (byte)'E';    // testing
                                    outData[3] = (byte)'T';    // testing
                                    outData[4] = (byte)'F';    // testing
                                    outData[5] = (byte)'E';    // testing
                                    // Bytes 6 to 9 carry the member length most significant byte
                                    // first, matching how extractReadCommand reads it, so 256 is
                                    // written as 00 00 01 00.
                                    outData[6] = (byte)((send.getMessageLength() >> 24) & 0xFF);
                                    outData[7] = (byte)((send.getMessageLength() >> 16) & 0xFF);
                                    outData[8] = (byte)((send.getMessageLength() >> 8) & 0xFF);
                                    outData[9] = (byte)(send.getMessageLength() & 0xFF);
                                    // The message type goes at cmdTypeOffs within the frame
                                    // header.
                                    outData[piComMessage.cmdTypeOffs] = send.getMessageType();                                    
                                    // the sum and xor of the members, which extractReadCommand checks
                                    byte[] members = send.toByteArray();
                                    uint sum = 0, xor32 = 0;
                                    foreach (byte b in members) { sum += b; xor32 ^= b; }
                                    // Writes the sum and xor big-endian at the offsets
                                    // extractReadCommand reads: i = 0 takes bits 24 to 31 and i =
                                    // 3 takes bits 0 to 7, so a sum of 6 becomes 00 00 00 06.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        outData[rbuf.INDEX_SUM + i] = (byte)(sum >> (24 - 8 * i));
                                        outData[rbuf.INDEX_XOR + i] = (byte)(xor32 >> (24 - 8 * i));
                                    }
                                    outData[19] = 0x00;
                                    // Stuff in the Members
                                    Array.Copy(members, 0, outData, piComMessage.cmdMembersOffs, members.Length);

                                    // Stuff in the ending 
                                    outData[piComMessage.cmdMembersOffs + members.Length + 0] = 0x03; // testing
                                    outData[piComMessage.cmdMembersOffs + members.Length + 1] = 0x04; // testing
                                    outData[piComMessage.cmdMembersOffs + members.Length + 2] = 0x02; // testing
                                    outData[piComMessage.cmdMembersOffs + members.Length + 3] = 0x00;

                                    // Send it on
                                    outBuff = outData;
                                    // The frame goes out in a single Send call; receiveOk is then
                                    // set so that later received bytes get parsed.
                                    socket.Send(outBuff);
                                    receiveOk = true;
                                    // after closing the connection the socket is done with
                                    if (send.pcType == piComMessage.MessageType.CLOSE_CONNECTION)
                                        ok = false;
                                }
                                else
                                    Thread.Sleep(30); // No delay, loop fast
                            }
                            else
                                Thread.Sleep(30); // No delay, loop fast
                        }
                        else
                        {

                            // Pretend that our socket is lost...
                            this.ok = false;
                        }
                        // Skipped when the send step has just cleared ok, so the loop ends without
                        // another poll.
                        if (ok)
                        {
                            if (!socket.Connected)
                            {
                                Console.WriteLine(DateTime.Now + ": Lost It");
                                this.ok = false;
                            }
                            else
                            {
                                // See if we got any dataonPosts
                                outSent = 0;
                                // Waits for up to 50 ms for the socket to become readable; Poll
                                // takes its timeout in microseconds.
                                bool readable = socket.Poll(50*1000, SelectMode.SelectRead);
                                // Available is read right after the poll, and bytesAvailable is
                                // then replaced by the count that Receive actually returns.
                                bytesAvailable = Available;
                                if (bytesAvailable > 0)
                                {                                    
                                    // A fresh buffer is used for each receive, since the bytes of
                                    // earlier receives are already kept in rbuf.
                                    inBuff =  new byte[MAX_BUFF];
                                    bytesAvailable = socket.Receive(inBuff); 
                                    receiveOk = true;
                                }
                                else if (readable)
                                {
                                    // readable with nothing to read: the other end has closed
                                    Console.WriteLine(DateTime.Now + ": Lost It");
                                    this.ok = false;
                                }
                                else
                                    Thread.Sleep(30); // No delay, loop fast                                
                            }
                        }
                    }
                    catch (ThreadInterruptedException ex)
                    {
                        // Interruption, abort and every other exception are all recorded in the
                        // gateway's error list and end the loop; none of them is rethrown.
                        parentDevice.parentGateway.addErrorList("ThreadInterruptedException: " + ex.Message);
                        ok = false;
                    }
                    catch (ThreadAbortException ex)
                    {
                        parentDevice.parentGateway.addErrorList("ThreadAbortException: " + ex.Message);
                        ok = false;
                    }
                    catch (Exception ex)
                    {
                        parentDevice.parentGateway.addErrorList("Exception: " + ex.Message);
                        ok = false;
                    }
                } while (ok);                
        }
            // Reached once ok is false, however the loop ended: the socket is closed and the
            // parent device is marked disconnected.
            socket.Close();
            parentDevice.connected = false;
            Console.WriteLine(DateTime.Now + ": dataThread end");
        }       
        #endregion
        #region Write Functions
        /// <summary>
        /// Only queues the message; the read/write thread frames and sends it on a later pass, one
        /// message per pass.
        /// </summary>
        public void sendCommand(piComMessage pcm)
        {
            // Add the command to our write buff.  This will be processed.
            writeCommandBuff.append(pcm);
        }
        #endregion
        #region Connection Functions
        /// <summary>
        /// Clears ok so the thread stops after its current pass, and shuts the socket down in both
        /// directions; the thread performs the final Close. A failed Shutdown is only logged.
        /// </summary>
        public void Close()
        {
            Console.WriteLine(DateTime.Now + ": Closing Socket");
            ok = false;
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now + ": Closing Socket Excpetion: shutdown: " + ex.Message);
            }
        }      
        #endregion
        #region Read Functions
        /// <summary>
        /// Takes the next message from readCommandBuff, the same queue the thread drains into the
        /// parent device.
        /// </summary>
        public piComMessage checkForMessage()
        {
            return readCommandBuff.checkForMessage();
        }
        #endregion
    }
    #endregion
}
