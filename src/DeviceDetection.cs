/*
 * Types for calling the Windows SetupAPI device functions: a property-change parameter block, flag
 * and action enums, and a safe handle that frees a device information set.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace bralaVo
{
    #region structures

    /// <summary>
    /// Field order and types set the memory layout passed to native code, so reordering fields
    /// changes what the native side reads.
    /// </summary>
    internal struct PropertyChangeParameters
    {
        public int Size;
        public DiFunction DiFunction;
        public StateChangeAction StateChange;
        public Scopes Scope;
        public int HwProfile;
    }
    #endregion

    #region enums

    /// <summary>
    /// Flags can be OR-ed together; for example, Present | DeviceInterface is 0x12.
    /// </summary>
    [Flags()]
    internal enum SetupDiGetClassDevsFlags
    {
        Default = 0x00000001,
        Present = 0x00000002,
        AllClasses = 0x00000004,
        Profile = 0x00000008,
        DeviceInterface = 0x00000010
    }

    [Flags()]
    internal enum Scopes
    {
        Global = 0x00000001,
        ConfigSpecific = 0x00000002,
        ConfigGeneral = 0x00000004
    }

    internal enum StateChangeAction
    {
        Enable = 1,
        Disable = 2,
        PropChange = 3,
        Start = 4,
        Stop = 5
    }
    #endregion

    /// <summary>
    /// Provides a wrapper SafeHandle for handling the DeviceInfoSet handle.
    /// </summary>
    internal partial class SafeDeviceInfoSetHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The runtime skips this for a handle of zero or minus one, so a failed open never reaches
        /// the destroy call.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return SetupDiDestroyDeviceInfoList(this.handle);
        }
    }
}
