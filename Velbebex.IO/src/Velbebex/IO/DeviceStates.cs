namespace Velbebex.IO
{
    /// <summary>
    /// Several names share a value (see the other names below), so converting a value back to a
    /// name may give any of them.
    /// </summary>
    public enum DeviceStates : int
    {
        Undefined = -3,
        Disconnected = -2,
        Locked = -1,
        Closed = 0,
        Open = 1,
        Idle = 1,
        Opening = 2,
        Unconfigured = 3,
        Configured = 4,
        /// <summary>Firmware was loaded: the handle is closed while the device re-enumerates.</summary>
        DRIVER_NOT_INSTALLED = 5,

        // Other names of the same states: not opened yet (or closed again); opened and usable;
        // held by another owner; gone from the bus.
        None = Closed,
        DeviceNull = Closed,
        Normal = Open,
        DeviceOpen = Open,
        ER_NONE = Open,
        Ready = Open,
        Initial = Open,
        DeviceInUse = Locked,
        Removed = Disconnected,
        DeviceClosed = Disconnected,
        Detached = Disconnected,
        Unknown = Disconnected
    }
}
