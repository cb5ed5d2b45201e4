namespace bralaVo
{
    // devices that announce themselves (NEW_DEVICE)
    public class piDeviceDatabase
    {
        // records the device in the device list and sends it the answer
        public static void receiveNew(piDevice pd, piComMessage answer)
        {
            lock (piDevice.lockDevices)
            {
                if (!piDevice.devices.Contains(pd))
                    piDevice.devices.Add(pd);
            }

            pd.logText(true, "new device", false);
            pd.sendMessage(answer);
        }
    }
}
