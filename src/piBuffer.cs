/*
 * A thread-safe growable byte buffer. Each operation takes one lock around a List<byte>, so one
 * thread can append while another reads, searches or removes. The socket-frame members expose the
 * same data with readOff fixed at 0, because readBytes removes consumed bytes from the front.
 * lockBuffer hands out that lock so a caller can hold it across several calls.
 */
using System;

namespace bralaVo
{
    public class piBuffer
    {
        private System.Collections.Generic.List<byte> data;
        private object lockData;

        public piBuffer()
        {
            data = new System.Collections.Generic.List<byte>();
            lockData = new object();
        }

        public void clear()
        {
            lock (lockData)
                data.Clear();
        }

        /// <summary>
        /// GetRange throws when start or length fall outside the data, and RemoveRange below does
        /// the same.
        /// </summary>
        public byte[] getData(int start, int length)
        {
            lock (lockData)
                return data.GetRange(start, length).ToArray();
        }

        public void removeData(int start, int length)
        {
            lock (lockData)
                data.RemoveRange(start, length);
        }

        public int indexOf(byte b)
        {
            lock (lockData)
                return data.IndexOf(b);
        }

        public int indexOf_ClearIfNone(byte b)
        {
            lock (lockData)
            {
                // Returns the index of b, or -1 after discarding all the bytes, so data before a
                // missing marker is not kept.
                int idx = data.IndexOf(b);
                if (idx < 0)
                    data.Clear();
                return idx;
            }
        }

        public int count
        {
            get
            {
                lock (lockData)
                    return data.Count;
            }
        }

        public bool containsPreamble
        {
            get { return false; }
        }

        public void removeAt(int index)
        {
            lock (lockData)
                data.RemoveAt(index);
        }

        public void add(byte[] ba)
        {
            if (ba == null)
                return;
            lock (lockData)
                data.AddRange(ba);
        }

        #region Socket frame reading
        // piSocket's frame: the header byte at 0, the members from INDEX_MEMBERS, the sum and the
        // xor of the members (4 bytes each, high byte first) at INDEX_SUM and INDEX_XOR.
        public readonly uint INDEX_MEMBERS = 20;
        public readonly uint INDEX_SUM = 11;
        public readonly uint INDEX_XOR = 15;

        public object lockBuffer
        {
            get { return lockData; }
        }

        /// <summary>
        /// The unread bytes as an array; read bytes are removed, so they start at readOff 0.
        /// </summary>
        public byte[] buffer
        {
            get
            {
                // Returns a copy taken under the lock, which later adds do not change.
                lock (lockData)
                    return data.ToArray();
            }
        }

        public uint readOff
        {
            get { return 0; }
        }

        public uint size
        {
            get { return (uint)count; }
        }

        public void readBytes(uint length)
        {
            // Asking for more than is stored removes all of it: readBytes(10) on 4 bytes empties
            // the buffer.
            lock (lockData)
                data.RemoveRange(0, (int)Math.Min(length, (uint)data.Count));
        }

        public void writeToBuffer(byte[] ba, int offset, int length)
        {
            // ArraySegment checks offset and length against ba and throws when they run past its
            // end, before anything is added.
            lock (lockData)
                data.AddRange(new ArraySegment<byte>(ba, offset, length));
        }
        #endregion
    }
}
