using System.Collections.Generic;

namespace System.IO.Pin
{
    /// <summary>
    /// A <see cref="List{IPin}"/> with an explicit type name.
    /// </summary>
    public class PinCollection : List<IPin>
    {
    }
}
