/*
 * Lets callers find gateway devices by position, id or name through one shared instance. Every
 * lookup takes piDevice.lockDevices, the lock piDeviceDatabase.receiveNew takes when it adds a
 * device, but the returned device is used after the lock is released.
 */
namespace bralaVo
{
    // look-ups over the gateway's devices (piDevice.devices)
    public class piDevices
    {
        private static piDevices _instance = new piDevices();

        public static piDevices instance()
        {
            return _instance;
        }

        public int Count
        {
            get
            {
                lock (piDevice.lockDevices)
                {
                    return piDevice.devices.Count;
                }
            }
        }

        public piDevice getDeviceByIndex(int index)
        {
            lock (piDevice.lockDevices)
            {
                // Throws for an index outside 0 to Count-1; Count takes the lock separately, so
                // the list may change between the two calls.
                return piDevice.devices[index];
            }
        }

        public piDevice fromID(string id)
        {
            lock (piDevice.lockDevices)
            {
                return piDevice.devices.Find(pd => pd.id == id);
            }
        }

        public piDevice fromName(string name)
        {
            lock (piDevice.lockDevices)
            {
                return piDevice.devices.Find(pd => pd.Name == name);
            }
        }

        // the device of that name, whose id the caller reads
        public piDevice idFromName(string name)
        {
            return fromName(name);
        }

        public string nameFromID(string id)
        {
            piDevice pd = fromID(id);
            // An unknown id gives piDevice.DEVICE_NO_NAME instead of null.
            return (pd == null) ? piDevice.DEVICE_NO_NAME : pd.Name;
        }
    }
}
