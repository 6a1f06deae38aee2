using System.IO.I2C.List;

namespace System.IO.I2C.List
{
    /// <summary>
    /// Generic handler for item notifications that carry ItemEventArgs&lt;T&gt;.
    /// </summary>
    public delegate void ItemEventHandler<T>(object sender, ItemEventArgs<T> args);
}
