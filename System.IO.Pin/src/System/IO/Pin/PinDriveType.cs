namespace System.IO.Pin
{
    /// <summary>
    /// The drive of an output pin; bit 0x02 is read as the drive flag and bit 0x01 as the impedance flag.
    /// </summary>
    public enum PinDriveType
    {
        WeakDrive
    }
}
