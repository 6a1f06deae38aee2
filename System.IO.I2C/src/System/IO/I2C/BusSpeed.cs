namespace System.IO.I2C
{
    public enum BusSpeed
    {
        I2C_100k,
        I2C_400k,
        I2C_1000k,
        /// <summary>
        /// I2C_1200k shares its value with I2C_1000k, so the two cannot be told apart at runtime.
        /// </summary>
        I2C_1200k = I2C_1000k
    }
}
