namespace System.IO.Pin
{
    /// <summary>
    /// A logical input/output pin with an I/O direction and a power state.
    /// </summary>
    public interface IPin
    {
        /// <summary>Gets or sets the I/O direction of the pin.</summary>
        PinDirection Direction { get; set; }

        /// <summary>Gets or sets the power state of the pin.</summary>
        PinState State { get; set; }

        /// <summary>Gets the last known I/O direction without reading the hardware.</summary>
        PinDirection CachedDirection { get; }

        /// <summary>Gets the last known power state without reading the hardware.</summary>
        PinState CachedState { get; }

        /// <summary>Occurs when the pin's I/O direction is changed.</summary>
        event EventHandler? DirectionChanged;

        /// <summary>Occurs when the power state of the pin is changed.</summary>
        event EventHandler? StateChanged;
    }
}
