/*
 * Event data pairing an item with an integer index; DeviceCollection passes the device address.
 */
namespace System.IO.I2C.List
{
	public class ItemEventArgs<T> : EventArgs
	{
		private readonly int index;
		private readonly T item;

		public ItemEventArgs(int index, T item)
		{
			this.index = index;
			this.item = item;
		}

		public int Index => index;
		public T Item => item;
	}
}
