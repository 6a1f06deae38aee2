namespace Velbebex.Development
{
    /// <summary>
    /// Defines common properties for all I2C commands
    /// </summary>
    public abstract class IO_COMMAND_I2C : IO_COMMAND
    {
        /// <summary>
        /// Set by each derived constructor; every I2C packet places it right after the length byte.
        /// </summary>
        protected byte deviceAddress;

        public byte DeviceAddress { get => deviceAddress; }

        protected IO_COMMAND_I2C()
        {
        }
    }
}
