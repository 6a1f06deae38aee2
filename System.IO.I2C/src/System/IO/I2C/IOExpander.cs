using System.IO.Pin;

namespace System.IO.I2C
{
    public interface IOExpander
    {
        /// <summary>
        /// Exposes the expander's pins as a PinCollection from System.IO.Pin.
        /// </summary>
        PinCollection Pins { get; }
    }
}
