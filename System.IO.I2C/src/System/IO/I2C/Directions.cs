namespace System.IO.I2C
{
    public enum Directions
    {
        /// <summary>
        /// Read is 0, so a default Directions value means Read.
        /// </summary>
        Read,
        Write
    }
}
