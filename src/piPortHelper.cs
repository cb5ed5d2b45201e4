using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;

namespace bralaVo
{
    #region piPortHelper
    /// <summary>
    /// Resets serial ports by disabling and then re-enabling the device through SetupAPI. Devices
    /// are found within the device class named "Ports".
    /// </summary>
    public class piPortHelper
    {
        /// <summary>
        /// Attempt to reset port's disable then enable it.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public static bool TryResetPortByInstanceId(string instanceId)
        {
            bool success = false;
            try
            {
                // When the class lookup fails, g holds a single Guid.Empty, so g[0] is still
                // readable. Any exception thrown below is caught, logged, and turned into a false
                // return.
                Guid[] g = GetGuidFromName("Ports");
                // Disable has to come first: the enable that follows is what restarts the port. If
                // the disable throws, the enable is skipped and the method returns false.
                SetDeviceEnabled(g[0], instanceId, false);
                SetDeviceEnabled(g[0], instanceId, true);
                success = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now + ": disable/enable Error: " + ex.Message);
            }
            return success;
        }
        public static bool TryResetPortByName(string portName)
        {
            bool success = false;
            try
            {
                Guid[] g = GetGuidFromName("Ports");
                List<string> deviceIDs = GetInstanceIdsFromClassGuid(g[0]);
                foreach (string instID in deviceIDs)
                {
                    // portName is matched as a substring of the instance id. Only the first
                    // matching device, in enumeration order, is reset.
                    if (instID.Contains(portName))
                    {
                        SetDeviceEnabled(g[0], instID, false);
                        SetDeviceEnabled(g[0], instID, true);
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now + ": disable/enable Error: " + ex.Message);
            }
            return success;
        }
        #region Private Methods

        /// <summary>
        /// Get a guid identifier for a device class/category
        /// </summary>
        /// <param name="devName"></param>
        /// <returns></returns>
        private static Guid[] GetGuidFromName(string devName)
        {
            Guid[] g = new Guid[1];
            int sz;
            Guid classGuid = Guid.Empty;
            String errMessage = "";
            bool ok;

            // This first call passes no buffer. It only reports in sz how many class guids carry
            // this name.
            ok = NativeMethods.SetupDiClassGuidsFromNameEx(devName, null, 0, out sz, null, IntPtr.Zero);
            // A failure that leaves sz at 0 means no class has this name. In that case g stays the
            // one-element array of Guid.Empty made above.
            if (!ok && sz == 0)
            {
                Win32Exception w32Ex = new Win32Exception();
                errMessage =
                    "Unable to get class GUID from device name (" + devName + "). "
                    + w32Ex.Message;
                Console.WriteLine(DateTime.Now + ": SetupDiClassGuidsFromName Error: " + errMessage);
            }
            else
            {
                // size = 0 is the only way to determine how big of an array to allocate
                g = new Guid[sz];
                // The second call fills the array that the first call sized. For example, sz 1
                // gives a one-element array.
                ok = NativeMethods.SetupDiClassGuidsFromNameEx(devName, g, sz, out sz, null, IntPtr.Zero);
            }
            return g;
        }

        /// <summary>
        /// Get the InstanceID(s) for a given device class/category
        /// </summary>
        /// <param name="classGuid"></param>
        /// <returns></returns>
        private static List<string> GetInstanceIdsFromClassGuid(Guid classGuid)
        {
            List<string> devIds = new List<string>();
            DeviceInfoData did = new DeviceInfoData();
            SafeDeviceInfoSetHandle diSetHandle = null;

            did.Size = Marshal.SizeOf(did);

            try
            {
                // Get the device information set based on the device class guid
                diSetHandle = NativeMethods.SetupDiGetClassDevs(classGuid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present);

                // Get the array of DeviceInfoData objects based on the device information set
                DeviceInfoData[] diDataArray = GetDeviceInfoData(diSetHandle);

                // for each device, get the device instance ID
                System.Text.StringBuilder devInstanceId;
                foreach (DeviceInfoData diData in diDataArray)
                {
                    DeviceInfoData data = diData;
                    // MAX_DEVICE_ID_LEN sets the buffer size in characters. A device whose id
                    // cannot be read here is left out of the list rather than stopping the scan.
                    devInstanceId = new System.Text.StringBuilder(NativeMethods.MAX_DEVICE_ID_LEN);
                    if (NativeMethods.SetupDiGetDeviceInstanceId(diSetHandle, ref data, devInstanceId, NativeMethods.MAX_DEVICE_ID_LEN, IntPtr.Zero))
                        devIds.Add(devInstanceId.ToString());
                }
            }
            finally
            {
                // This runs even if enumeration throws, so the device info list is always released
                // once it was obtained.
                if (diSetHandle != null)
                    NativeMethods.SetupDiDestroyDeviceInfoList(diSetHandle);
            }

            return devIds;
        }

        /// <summary>
        /// Method to enable/disable a device
        /// </summary>
        /// <param name="classGuid"></param>
        /// <param name="instanceId"></param>
        /// <param name="enable"></param>
        public static void SetDeviceEnabled(Guid classGuid, string instanceId, bool enable)
        {
            SafeDeviceInfoSetHandle diSetHandle = null;

            try
            {
                // Get the device information set based on the device class guid
                diSetHandle = NativeMethods.SetupDiGetClassDevs(classGuid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present);
                // SetupDiGetClassDevs reports failure with an invalid handle. Win32Exception picks
                // up the last error the call set.
                if (diSetHandle.IsInvalid)
                    throw new Win32Exception();

                // get the DeviceInfo objects for the device information set handle
                DeviceInfoData[] diDataArray = GetDeviceInfoData(diSetHandle);

                int NOT_FOUND = -1;
                int index = NOT_FOUND;

                // get the index of the DeviceInfoData object associated with the device instance id
                // that we want to enable/disable
                index = GetIndexOfInstance(diSetHandle, diDataArray, instanceId);
                // An instance id that is not among the present devices of the class throws, so
                // TryResetPort* returns false for it.
                if (NOT_FOUND == index)
                    throw new ApplicationException("Instance ID not found");

                EnableDevice(diSetHandle, diDataArray[index], enable);
            }
            finally
            {
                if (diSetHandle != null)
                    NativeMethods.SetupDiDestroyDeviceInfoList(diSetHandle);
            }
        }

        /// <summary>
        /// Helper function to return the DeviceInfo objects of a device information set
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        private static DeviceInfoData[] GetDeviceInfoData(SafeDeviceInfoSetHandle handle)
        {
            DeviceInfoData did = new DeviceInfoData();
            // Size must be set before the first SetupDiEnumDeviceInfo call, because SetupAPI uses
            // it to check the struct layout.
            did.Size = Marshal.SizeOf(did);

            List<DeviceInfoData> devInfoList = new List<DeviceInfoData>();
            uint i = 0;
            // Enumeration stops at the first index the call rejects, which is one past the last
            // device. Each list entry is a copy of the struct as filled at that index.
            while (NativeMethods.SetupDiEnumDeviceInfo(handle, i, ref did))
            {
                devInfoList.Add(did);
                i++;
            }
            return devInfoList.ToArray();
        }
        /// <summary>
        /// helper method to return the an index to the DeviceInfoData[] array for the device information list
        /// that matches the device instance id
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="diData"></param>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        private static int GetIndexOfInstance(SafeDeviceInfoSetHandle handle, DeviceInfoData[] diData, string instanceId)
        {
            const int ERROR_INSUFFICIENT_BUFFER = 122;

            // determine how big of a buffer we need for the device instance Id
            UInt32 needed = 0;
            // Probing with a null buffer gives the first device's id length. With no devices,
            // needed stays 0, the buffer gets 1 character, and the loop below does not run.
            if (diData.Length > 0)
                NativeMethods.SetupDiGetDeviceInstanceId(handle, ref diData[0], null, 0, ref needed);

            // One character more than the reported size. For example, needed 20 gives a capacity
            // of 21.
            int charsNeeded = (int)needed + 1;
            StringBuilder diInstanceId = new StringBuilder(charsNeeded);

            // look through the device information list looking for a matching instance id
            // return that index to the caller.  If not found, -1 will be returned.
            for (int i = 0; i < diData.Length; i++)
            {
                try
                {
                    if (NativeMethods.SetupDiGetDeviceInstanceId(handle, ref diData[i],
                        diInstanceId, diInstanceId.Capacity, ref needed))
                    {
                        if (diInstanceId.ToString() == instanceId)
                            return i;
                    }
                    else if (Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                    {
                        // this device's id is longer than the first one's: grow the buffer, read it again
                        diInstanceId.Capacity = (int)needed + 1;
                        // This undoes the loop's increment, so the same device is read again with
                        // the larger buffer.
                        i--;
                    }
                }
                catch (Exception e)
                {
                    Win32Exception we = new Win32Exception();
                    Console.WriteLine(DateTime.Now + ": GetIndexOfInstance(for): " + we.Message);
                }
            }

            // -1 is the NOT_FOUND value that SetDeviceEnabled checks for.
            return -1;
        }

        /// <summary>
        /// Method to enable a device.  This method uses the DeviceInfoData object associated with
        /// a device instance id.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="diData"></param>
        /// <param name="enable"></param>
        private static void EnableDevice(SafeDeviceInfoSetHandle handle, DeviceInfoData diData, bool enable)
        {
            PropertyChangeParameters aPropChangeParams = new PropertyChangeParameters();

            // common setup for all kinds of "enabling"
            aPropChangeParams.Size = 2 * sizeof(int);    // the class install header: Size and DiFunction
            aPropChangeParams.DiFunction = DiFunction.PropertyChange;
            aPropChangeParams.StateChange = enable ? StateChangeAction.Enable : StateChangeAction.Disable;
            // ConfigSpecific applies the change to the hardware profile given by HwProfile, not to
            // every profile.
            aPropChangeParams.Scope = Scopes.ConfigSpecific;
            aPropChangeParams.HwProfile = 0;    // 0 = current hardware profile;

            // Call the function with a handle to the device info set and a DeviceInfoData object.
            if (NativeMethods.SetupDiSetClassInstallParams(handle, ref diData, ref aPropChangeParams, Marshal.SizeOf(aPropChangeParams)))
            {
                if (!NativeMethods.SetupDiChangeState(handle, ref diData))
                    throw new Win32Exception();
            }
            else
            {
                // bubble up the troubles
                throw new Win32Exception();
            }
        }
        #endregion
    }
    #endregion
}
