/*
 * Builds, parses and queues the messages exchanged with devices. A piComMessage holds a 16-bit
 * type and a payload. The payload is either raw ASCII text or a run of tagged properties that
 * addProperty writes and getProperty and its typed wrappers read back. The data getter wraps the
 * payload in a frame: preamble, length, type, additive header checksum, payload and a
 * position-weighted payload checksum. checkForMessage finds and verifies the same frame in a
 * receive buffer, so both sides must share these offsets and the piChecksumUtils sums. Another
 * constructor cuts the payload out of a piSocket frame instead, and piComMessageBuffer is a locked
 * first-in, first-out queue of finished messages.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Data;
using System.Drawing;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace bralaVo
{
    /// <summary>
    /// A message is only its type and payload; the frame is rebuilt from these on every read of
    /// data, so no framed bytes are stored.
    /// </summary>
    public class piComMessage
    {
        public const string XML_FILE_ITEM = "item";
        public const string XML_FILE_NOTE = "note";
        public const string XML_FILE_OBJECT = "object";
        public const string XML_FILE_PROCESS = "process";
        public const string XML_FILE_PROTOCOL = "protocol";
        public const string XML_FILE_CORRECTIVE_ACTION = "correctiveAction";
        public const string XML_FILE_TEMPLATE = "template";
        public const string XML_FILE_TRANSLATOR = "translator";
        public const string XML_FILE_USER = "user";
        public const string XML_FILE_STATUS = "status";
        public const string XML_FILE_ORIGIN = "origin";

        public const string mPreamble         = "pyramid";   // these set the offsets and lengths for a QSim packet
        public const int    mPreambleOffs     = 0;            //      byte  |   | index
        /// <summary>
        /// The length field holds the payload length plus the 2 type bytes, so a 5-byte payload
        /// stores 7 here.
        /// </summary>
        public const int    mPayloadLengthOffs= 7;            //       7    | 0 |
        public const int    mTypeOffs         =11;            //      11    | 4 |
        public const int    mHeaderChecksumOffs=13;           //      13    | 6 |
        public const int    mPayloadOffs      =14;            //      14    | 7 |
        /// <summary>
        /// Covers preamble, length and type (7 + 4 + 2) but not the checksum byte, which is exactly
        /// the range the header checksum is summed over.
        /// </summary>
        public const int    mHeaderLength    = 13;
        public const int    mPreambleLength  =  7;
        public const int    mPayloadLengthLength = 4;
        public const int    mHeaderChecksumLength= 1;
        public const int    mTypeLength = 2;
        /// <summary>
        /// A whole frame is 18 bytes plus the payload, so an empty payload gives the 18-byte
        /// minimum that checkForMessage waits for.
        /// </summary>
        public const int    mPayloadChecksumLength = 4;

        // piSocket's frame (TCP/IP): header byte, 5 bytes, member length (4 bytes, high first),
        // type, sum and xor of the members, the members from byte 20, then 4 closing bytes.
        public const byte cmdHeader = 0x01;
        public const byte cmdMemberDelim = 0x1F;
        /// <summary>
        /// 24 is the 20 bytes before the members plus the 4 closing bytes, so a frame of n bytes
        /// carries n - 24 member bytes.
        /// </summary>
        public const int cmdFrameLength = 24;
        public const int cmdMembersOffs = 20;
        /// <summary>
        /// The type is the single byte at this offset; only that byte is read, so piSocket types
        /// fit in 0 to 255.
        /// </summary>
        public const int cmdTypeOffs = 10;

        public enum Ids
        {
            ID_SAVE_REQUEST = (int)PIM.SET_FILE,
            ID_DATA_INYO = (int)PIM.DB_FROM_DEVICE
        }

        // the message types on the wire; the codes are PIM's, kinds PIM has no code for take
        // the next free numbers
        public class MessageType
        {
            public const ushort NEW_DEVICE = (ushort)PIM.NEW_CLIENT;
            public const ushort ACK = (ushort)PIM.ACK_OK;
            public const ushort HEARTBEAT = (ushort)PIM.KEEP_ALIVE;
            public const ushort SEND_XML_VIA_ORDER = (ushort)PIM.DEVICE_PUSH_XML;
            public const ushort PING_DEVICE = (ushort)PIM.PING;
            public const ushort DEVICE_READY = (ushort)PIM.DEVICE_COMMS_READY;
            public const ushort GET_SLIDE_COUNT = (ushort)PIM.GET_QUE_COUNT;
            public const ushort CLOSE_CONNECTION = (ushort)PIM.CLOSE_CONNECTION;
            public const ushort TEST_DEVICE = 46;
            public const ushort DEVICE_DISCONNECTED = 47;
        }

        // ACK contents and the acceptResult they give
        public const string ACCEPT = "ACCEPT";
        public const string REJECT = "REJECT";
        public const string HOLD_OFF_DATA_ENABLED = "HOLD_OFF_DATA_ENABLED";
        public const string HOLD_OFF_DATA_DISABLED = "HOLD_OFF_DATA_DISABLED";
        public const int ACCEPTED = 1;
        public const int REJECTED = 2;

        

        /// <summary>
        /// Shared by type, pcType and getMessageType; of the three, only type has a setter.
        /// </summary>
        private ushort _type;
        public ushort type
        {
            get { return _type; }
            set { _type = value; }
        }
        
        /// <summary>
        /// The raw bytes after the header. Each addProperty call replaces it with a longer array.
        /// The ref constructor stores the caller's array itself, so changes to that array show
        /// through until the next addProperty.
        /// </summary>
        private byte[] payload;

        public ushort pcType
        {
            get { return _type; }
        }

        /// <summary>
        /// Bytes above 0x7F decode as '?'. A payload of properties decodes to its ID and length
        /// bytes mixed in with the values.
        /// </summary>
        public string content
        {
            get { return Encoding.ASCII.GetString(payload); }
        }

        public string messageText
        {
            get { return content; }
        }

        /// <summary>
        /// Only the low byte of the 16-bit type, e.g. type 0x0123 gives 0x23.
        /// </summary>
        public byte getMessageType()
        {
            return (byte)_type;
        }

        /// <summary>
        /// The payload length only; messageLength gives the framed length.
        /// </summary>
        public int getMessageLength()
        {
            return payloadLength;
        }

        /// <summary>
        /// A copy of the payload, so the caller can change it without touching the message.
        /// </summary>
        public byte[] toByteArray()
        {
            return (byte[])payload.Clone();
        }

        /// <summary>
        /// Walks the payload as entries of ID byte, length byte and value. A length byte of 104 is
        /// an escape, and the real length then follows as a 4-byte int. _index picks the nth entry
        /// with that ID, counting from 0: payload 05 02 AA BB 05 01 CC gives AA BB for index 0 and
        /// CC for index 1. Returns null when the ID or that occurrence is absent, or when an entry
        /// would run past the payload.
        /// </summary>
        public byte[] getProperty(byte propID, int _index = 0)
        {
            // go through the payload and extract each of the properties
            // count the fragments until we get to the one we want
            int index = 0;
            while (index < payload.Length)
            {
                byte thisProp = payload[index++];
                // An ID byte with no length byte after it ends the walk.
                if (index >= payload.Length) return null;
                int length = payload[index++];
                if (length == 104)
                {
                    // the escape: the length follows in 4 bytes
                    if (index + 4 > payload.Length) return null;
                    length = BitConverter.ToInt32(payload, index);
                    index += 4;
                }
                // Stops rather than reading past the end of the array.
                if (length > payload.Length - index) return null;
                if (thisProp.Equals(propID))
                {
                    if (_index == 0)
                    {
                        byte[] returnVal = new byte[length];
                        for (int ii = 0; ii < length; ii++) returnVal[ii] = payload[index + ii];
                        return returnVal;
                    }
                    else
                    {
                        // A matching entry that is not yet the wanted occurrence is stepped over
                        // like any other entry.
                        _index--;
                        index += length;
                    }
                }
                else
                {
                    index += length;
                }
            }
            return null;
        }
        
        /// <summary>
        /// The size comes from property 104 and the bubble bytes from property 9; here 104 is an
        /// ID, not the length escape. With no size property the size stays 0, and fromByteArray
        /// then reads no items.
        /// </summary>
        public piDataBubble getDataBubble()
        {
            piDataBubble db = new piDataBubble();
            byte[] sizeBytes = getProperty(104);
            ushort size = 0;
            if (sizeBytes != null && sizeBytes.Length >= 2) size = BitConverter.ToUInt16(sizeBytes, 0);
            db.fromByteArray(getProperty(9), size);
            return db;
        }

        /// <summary>
        /// null when absent, so callers can tell a missing property from an empty value, which
        /// gives "".
        /// </summary>
        public string getPropertyString(byte propID, int index = 0)
        {
            byte[] val = getProperty(propID, index);
            if (val != null) return Encoding.ASCII.GetString(val, 0, val.Length);
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The value needs at least 4 bytes: x from bytes 0-1 and y from bytes 2-3. An absent
        /// property gives Point.Empty, the same as a stored 0,0.
        /// </summary>
        public Point getPropertyPoint(byte propID, int index = 0)
        {
            byte[] data = getProperty(propID, index);
            if (data == null) return Point.Empty;
            ushort x = BitConverter.ToUInt16(data, 0);
            ushort y = BitConverter.ToUInt16(data, 2);
            return new Point(x, y);
        }

        /// <summary>
        /// Gives 0 both when the property is absent and when its value is shorter than 2 bytes,
        /// because the BitConverter exception is caught; a stored 0 reads the same.
        /// </summary>
        public ushort getPropertyUInt16(byte propID, int index=0)
        {
            byte[] val = getProperty(propID, index);
            if (val==null)
            {
                return 0;
            }
            try
            {
                return BitConverter.ToUInt16(val, 0);
            }
            catch(Exception _e)
            {
                return 0;
            }
        }

        /// <summary>
        /// A nonzero first byte reads as true, and an absent property also reads as true.
        /// </summary>
        public bool getPropertyBool(byte propID, int index = 0)
        {
            byte[] val = getProperty(propID, index);
            if (val == null) return true;
            return BitConverter.ToBoolean(val, 0);
        }

        /// <summary>
        /// null when absent; otherwise piProcess is built from the raw value bytes.
        /// </summary>
        public piProcess getPropertyProcess(byte propID, int index = 0)
        {
            byte[] val = getProperty(propID, index);
            if (val != null) return new piProcess(val);
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stored as the 8 BitConverter bytes in machine byte order, like every numeric overload
        /// here.
        /// </summary>
        public void addProperty(byte propID, ulong val)
        {
            byte[] v = BitConverter.GetBytes(val);
            addProperty(propID, v);
        }

        public void addProperty(byte propID, ushort val)
        {
            byte[] v = BitConverter.GetBytes(val);
            addProperty(propID, v);
        }

        /// <summary>
        /// A one-byte value; getPropertyBool reads it back with nonzero meaning true.
        /// </summary>
        public void addProperty(byte propID, byte val)
        {
            byte[] _val = new byte[1];
            _val[0] = val;
            addProperty(propID, _val);
        }

        /// <summary>
        /// Characters outside ASCII are stored as '?'.
        /// </summary>
        public void addProperty(byte propID, string val)
        {
            byte[] v = Encoding.ASCII.GetBytes(val);  // NOT UTF ENCODING
            addProperty(propID, v);
        }

        /// <summary>
        /// Lengths 0 to 251, except 104, fit in the length byte. A 104-byte value or one of 252
        /// bytes or more is written as ID, the escape 104 and a 4-byte length. For example, 104
        /// bytes become ID 68 68 00 00 00 on a little-endian machine, followed by the bytes, so
        /// getProperty never reads 104 as a plain length.
        /// </summary>
        public void addProperty(byte propID, byte[] v)
        {
            byte[] propStart = new byte[3];
            // The cast truncates, but plen is only used alone when the length is under 252, where
            // it is exact.
            byte plen = (byte)v.Length;
            // a length that equals the escape (104) or takes more than a byte goes after the escape
            if (v.Length < 252 && plen != 104)
            {
                propStart[0] = propID;
                propStart[1] = plen;
                // Each append builds a new array, so the payload is copied whole on every call.
                payload = byteUtils.appendArray(payload, propStart, 2);
            }
            else
            {
                propStart[0] = propID;
                propStart[1] = 104;
                payload = byteUtils.appendArray(payload, propStart, 2);
                payload = byteUtils.appendArray(payload, BitConverter.GetBytes(v.Length), 4);
            }
                // first append the property ID and length, in their own packet
            
            payload = byteUtils.appendArray(payload, v, v.Length);  
        }


        /// <summary>
        /// The frame length as data builds it: 7 + 4 + 1 + 2 header bytes, the payload, then 4
        /// checksum bytes. A 10-byte payload gives 28.
        /// </summary>
        public int messageLength
        {
            get
            {   // message includes preample(s), message type, payload length, header, message
                return mPreambleLength + mPayloadLengthLength + mHeaderChecksumLength + mTypeLength + payloadLength + mPayloadChecksumLength;
            }
        }

        /// <summary>
        /// A null payload counts as 0 bytes.
        /// </summary>
        public int payloadLength
        {
            get 
            { 
                if (payload==null) return 0;
                else return payload.Length; 
            }
        }

        /// <summary>
        /// Builds the 14 header bytes: preamble text, length field, type, then the sum of those 13
        /// bytes. The length field includes the type, matching the 2 that checkForMessage
        /// subtracts.
        /// </summary>
        private byte[] buildHeader()
        {
            byte[] header = new byte[mHeaderLength + mHeaderChecksumLength];
            int index = 0;
            while (index < mPreambleLength)   // should equal the length of the preamble string
            {
                header[index] = (byte)mPreamble[index];
                index++;
            }
            // should now be 7
            byte[] paylength = BitConverter.GetBytes(payloadLength + mTypeLength);  // payload includes the type
            header[index++] = paylength[0];
            header[index++] = paylength[1];
            header[index++] = paylength[2];
            header[index++] = paylength[3];
            // should now be 11

            byte[] type = BitConverter.GetBytes(_type);
            header[index++] = type[0];
            header[index++] = type[1];
            // should now be 13

            header[index++] = getHeaderChecksum();
            
            // should now be 14
            
            return header;
        }

        /// <summary>
        /// Rebuilds the same 13 bytes as buildHeader instead of reading them back, so the two must
        /// lay the header out identically.
        /// </summary>
        private byte getHeaderChecksum()
        {
            byte[] theHeader = new byte[mHeaderLength];
            int index = 0;
            while (index < mPreambleLength)   // should equal the length of the preamble string
            {
                theHeader[index] = (byte)mPreamble[index];
                index++;
            }
            // should now be 7
            byte[] paylength = BitConverter.GetBytes(payloadLength + mTypeLength);
            theHeader[index++] = paylength[0];
            theHeader[index++] = paylength[1];
            theHeader[index++] = paylength[2];
            theHeader[index++] = paylength[3];
            // should now be 11

            byte[] type = BitConverter.GetBytes(_type);
            theHeader[index++] = type[0];
            theHeader[index++] = type[1];
            // should now be 13

            return piChecksumUtils.getByteChecksum(ref theHeader);
        }

        /// <summary>
        /// A null payload gives 0.
        /// </summary>
        private int getPayloadChecksum()
        {
            return piChecksumUtils.indexedChecksum(ref payload);
        }

        /// <summary>
        /// The getter frames the message. The setter takes a whole frame and reads the type and
        /// payload back from the fixed offsets.
        /// </summary>
        public byte[] data
        {
            get 
            {
                byte[] returnVal = new byte[messageLength];

                byte[] header = buildHeader();
                int index = 0;
                while (index < header.Length)
                {
                    returnVal[index] = header[index];
                    index++;
                }
                
                int ii = 0;
                if (payload != null)
                {
                    while (ii < payload.Length)
                    {
                        returnVal[index] = payload[ii];
                        index++;
                        ii++;
                    }
                }
                
                // The int checksum goes out in BitConverter order, and checkForMessage reads it
                // back with ToInt32.
                byte[] cs = BitConverter.GetBytes(getPayloadChecksum());
                returnVal[index] = cs[0];
                returnVal[index + 1] = cs[1];
                returnVal[index + 2] = cs[2];
                returnVal[index + 3] = cs[3];

                return returnVal;
            }
            // Reads only the type at its offset and the length field. The preamble and both
            // checksums are left to whatever found the frame, such as checkForMessage.
            set 
            {
                byte[] data = value;
                _type = BitConverter.ToUInt16(data, mTypeOffs);
                int typeAndPayloadLength = BitConverter.ToInt32(data, mPayloadLengthOffs);

                // A length field of 7 gives 5 payload bytes starting at offset 14. A field under 2
                // gives a negative size, and the array creation throws.
                payload = new byte[typeAndPayloadLength - mTypeLength];
                for (int i = 0; i < payload.Length; i++) payload[i] = data[i + mPayloadOffs];
            }
        }
        

       
        // Constructors
        public piComMessage()
        {
            // Empty rather than null, so addProperty and content work straight away.
            payload = new byte[0];
        }

        /// <summary>
        /// Keeps the caller's array itself, not a copy.
        /// </summary>
        public piComMessage(ushort messageType, ref byte[] payload)
        {
            this._type = messageType;
            this.payload = payload;
        }

        public piComMessage(ushort messageType, string payloadString)
        {
            this._type = messageType;
            this.payload = Encoding.ASCII.GetBytes(payloadString);
        }
        
        public piComMessage(ushort messageType)
        {
            this._type = messageType;
            this.payload = new byte[0];
        }

        // from a whole piSocket frame of length bytes
        public piComMessage(int length, byte[] frame)
        {
            // Only byte 10 becomes the type, so its high byte is 0.
            this._type = frame[cmdTypeOffs];
            // A 30-byte frame leaves 6 member bytes, copied from offset 20; a length under 24
            // throws.
            this.payload = new byte[length - cmdFrameLength];
            Array.Copy(frame, cmdMembersOffs, payload, 0, payload.Length);
        }


        /// <summary>
        /// QUIT ends the loop with no message; the only other exit is returning a verified message.
        /// </summary>
        enum CFM_MODE { PREAMBLE_START, PREAMBLE, HEADER, PAYLOAD, QUIT }

        //
        // checkForMessage takes the piComBuffer and looks for data which would indicate a packed piCom
        //                 message.
        //
        public static piComMessage checkForMessage(ref piBuffer rbuf)
        {
            int rbufl = rbuf.count;
            int preambleOffs = mPreambleOffs;

            // 18 bytes is the smallest frame, one with an empty payload, so fewer cannot hold one.
            if (rbufl < 18) return null;

            unsafe
            {
                // Pins the array that getData returns, so the pointers stay valid for the whole
                // scan.
                fixed (byte* ptr = &rbuf.getData(0, rbufl)[0])
                {
                    byte* startp = ptr;
                    byte* endp = ptr + rbufl ;
                    // Marks where the current candidate preamble began; every failed check
                    // restarts from the byte after it.
                    byte* lastp = null;
                    
                    // algorithm looks for legal comMessages - probably the easiest way to think about it is to organise this algorithm
                    // as 4 modes.  if a preample is found (HEADER) -> if the header is correct we can use the length field to check the payload length field (PAYLOAD)
                    //                                                                                 -> (otherwise PREAMBLE)

                    CFM_MODE mode = CFM_MODE.PREAMBLE_START;
                    byte[] payloadChecksum = { 0, 0, 0, 0 };
                    byte headerChecksum = 0;
                    int payloadChecksumi = 0;

                    int payloadLength = 0;


                    piComMessage rpcm = new piComMessage();

                    while (mode != CFM_MODE.QUIT)
                    {
                        switch (mode)
                        {
                            case CFM_MODE.PREAMBLE_START:
                                // A first preamble byte starts a candidate; any other byte is
                                // skipped.
                                if (startp < endp && *startp == mPreamble[0])
                                {
                                    lastp = startp;
                                    preambleOffs = 1;
                                    startp++;
                                    mode = CFM_MODE.PREAMBLE;
                                }
                                else if (startp < endp)
                                {
                                    startp++;
                                }
                                else
                                {
                                    mode = CFM_MODE.QUIT;
                                }
                                break;
                            case CFM_MODE.PREAMBLE:
                                if (startp < endp && *startp == mPreamble[preambleOffs])
                                {
                                    startp++;
                                    if (++preambleOffs == mPreambleLength)
                                    {
                                        mode = CFM_MODE.HEADER;
                                        preambleOffs = 0;
                                    }
                                }
                                else
                                {
                                    // startp is not advanced, so the byte that broke the match is
                                    // tried again as a first byte. In "pypyramid" the second 'p'
                                    // still starts a match.
                                    preambleOffs = 0;
                                    mode = CFM_MODE.PREAMBLE_START;
                                }
                                break;
                            case CFM_MODE.HEADER:
                                payloadLength = 0;
                                // Needs the 4 length bytes, 2 type bytes and 1 checksum byte after
                                // the preamble.
                                if (startp + mPayloadLengthLength + mTypeLength + mHeaderChecksumLength <= endp)
                                {
                                    // we now have buffer to check against calculated header checksum
                                    payloadLength = ((int)(*startp) | ((int)(*(startp + 1)) << 8) | ((int)(*(startp+2)) << 16) | ((int)(*(startp + 3)) << 24)) - mTypeLength;
                                    startp = startp + mPayloadLengthLength;
                                    rpcm._type = BitConverter.ToUInt16(new byte[2] { startp[0], startp[1] }, 0);
                                    startp = startp + mTypeLength;
                                    headerChecksum = startp[0];
                                    startp = startp + mHeaderChecksumLength;

                                    // The sum covers the 13 bytes of preamble, length and type
                                    // from lastp. A length field under 2 gives a negative payload
                                    // length and also fails.
                                    if (headerChecksum == piChecksumUtils.getByteChecksumPtr(lastp, mPreambleLength + mPayloadLengthLength + mTypeLength) && payloadLength >= 0)
                                    {
                                        mode = CFM_MODE.PAYLOAD;
                                    }
                                    else
                                    {
                                        startp = lastp + 1;
                                        mode = CFM_MODE.PREAMBLE_START;
                                    }
                                }
                                else
                                {
                                    mode = CFM_MODE.QUIT;
                                }
                                break;
                            case CFM_MODE.PAYLOAD:
                                // The long cast keeps a huge length field from overflowing the
                                // addition.
                                if (endp - startp >= (long)payloadLength + mPayloadChecksumLength)
                                {
                                    byte[] thisPayload = new byte[payloadLength];
                                    int ii = 0;
                                    while (ii < payloadLength)
                                    {
                                        thisPayload[ii++] = *(startp++);
                                    }

                                    // rpcm is reused across candidates; each candidate overwrites
                                    // its type and payload before its checks run.
                                    rpcm.payload = thisPayload;
                                    byte[] cs = new byte[4] { startp[0], startp[1], startp[2], startp[3] };
                                    startp = startp + mPayloadChecksumLength;

                                    payloadChecksumi = BitConverter.ToInt32(cs, 0);

                                    // Example: payload 01 02 must arrive with checksum 1*1 + 2*2 =
                                    // 5.
                                    if (rpcm.getPayloadChecksum() == payloadChecksumi)
                                    {
                                        return rpcm;
                                    }
                                    else
                                    {
                                        startp = lastp + 1;
                                        mode = CFM_MODE.PREAMBLE_START;
                                    }
                                }
                                else
                                {
                                    // The payload and checksum have not all arrived, so the scan
                                    // ends and null is returned.
                                    mode = CFM_MODE.QUIT;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            return null;
        }
        
    }

    /// <summary>
    /// A first-in, first-out queue of messages. Its lock is static, so every buffer shares the same
    /// one.
    /// </summary>
    public class piComMessageBuffer
    {
        private List<piComMessage> messages;

        private static Object lockMessages = new Object();

        public void append(piComMessage pcm)
        {
            add(pcm);
        }

        public void add(piComMessage pcm)
        {
            lock (lockMessages)
            {
                messages.Add(pcm);
            }
        }

        /// <summary>
        /// Takes the oldest message off the front, or null when the queue is empty.
        /// </summary>
        public piComMessage get()
        {
            lock (lockMessages)
            {
                if (messages.Count > 0)
                {
                    piComMessage _piCom = messages[0];
                    messages.RemoveAt(0);
                    return _piCom;
                }
            }
            return null;
        }

        // both take the first message off the buffer
        public piComMessage checkForMessage()
        {
            return get();
        }

        public piComMessage readCommand()
        {
            return get();
        }

        public void clear()
        {
            lock (lockMessages)
            {
                messages.Clear();
            }
        }

        public int count()
        {
            return messages.Count;
        }

        public int size
        {
            get { return count(); }
        }

        /// <summary>
        /// capacity only presizes the list; it puts no limit on how many messages add accepts.
        /// </summary>
        public piComMessageBuffer(int capacity)
        {
            lock (lockMessages)
            {
                messages = new List<piComMessage>(capacity);
            }
        }

        public piComMessageBuffer()
        {
            lock (lockMessages)
            {
                messages = new List<piComMessage>();
            }
        }

    }

    public class byteUtils
    {
        // a followed by the first length bytes of b
        public static byte[] appendArray(byte[] a, byte[] b, int length)
        {
            if (a == null) a = new byte[0];
            // Always returns a new array, with a null a counting as empty. length must not exceed
            // b.Length or Array.Copy throws. E.g. a = {1,2}, b = {9,8,7} and length 2 give
            // {1,2,9,8}.
            byte[] ret = new byte[a.Length + length];
            Array.Copy(a, ret, a.Length);
            Array.Copy(b, 0, ret, a.Length, length);
            return ret;
        }
    }

    public class piChecksumUtils
    {
        // the header checksum: the bytes added up, modulo 256
        public static byte getByteChecksum(ref byte[] data)
        {
            byte cs = 0;
            foreach (byte b in data) cs += b;
            return cs;
        }

        /// <summary>
        /// The same sum as getByteChecksum but over raw memory, so checkForMessage can check a
        /// header while it is still in the receive buffer. Both must give the same value for the
        /// same bytes.
        /// </summary>
        public static unsafe byte getByteChecksumPtr(byte* p, int length)
        {
            byte cs = 0;
            for (int i = 0; i < length; i++) cs += p[i];
            return cs;
        }

        // the payload checksum: each byte times its position (from 1), added up
        public static int indexedChecksum(ref byte[] data)
        {
            // Example: {10, 20, 30} gives 10 + 40 + 90 = 140, and null gives 0. Weighting by
            // position means swapping two different bytes changes the sum: {1,2} gives 5 but {2,1}
            // gives 4.
            int cs = 0;
            if (data != null)
                for (int i = 0; i < data.Length; i++) cs += (i + 1) * data[i];
            return cs;
        }
    }
}
