namespace Velbebex.IO
{
    /// <summary>
    /// Open and Idle share the value 1, so converting 1 back to a name may give either of them.
    /// </summary>
    public enum DeviceStates : int
    {
        Disconnected = -2,
        Locked = -1,
        Closed = 0,
        Open = 1,
        Idle = 1
    }
}
