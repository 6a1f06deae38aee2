namespace System.IO.I2C
{
    public interface IBusEvents
    {
        /// <summary>
        /// Same slice convention as IBusAccess, but no result is returned.
        /// </summary>
        void Write(byte deviceAddress, byte[] data, int offset, int count);
        void Read(byte deviceAddress, byte[] data, int offset, int count);
    }
}
