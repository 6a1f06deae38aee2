/*
 * Mutable data for one bus transfer: address, direction, buffer slice, acknowledgement.
 */
namespace System.IO.I2C
{
	public class TransactionEventArgs : EventArgs
	{
		public byte Address;
		public Directions Direction;
		public byte[] Data;
		public int Offset;
		public int Count;
		public bool Acknowledged;
	}
}
