/*
 * Stores I2C devices keyed by their one-byte address and raises DeviceAdded or DeviceRemoved after
 * each insertion or removal. Add, Remove, Clear and the indexer setter change the dictionary first
 * and then notify. The indexer setter replaces whatever sits at an address by removing it,
 * stamping the new device with that address and adding it. Subscriptions use a lock-free
 * compare-and-swap loop. Handler exceptions are caught and traced as warnings, so a failing
 * subscriber does not abort the collection change.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO.I2C.List;

namespace System.IO.I2C
{
	public class DeviceCollection : ICollection<Device>
	{
		#region Events

		public event EventHandler<DeviceEventArgs> DeviceAdded
		{
			add
			{
				// Combines the handler with the delegate read last and installs the result only if
				// the field still holds that delegate; otherwise it retries with the value another
				// thread stored.
				EventHandler<DeviceEventArgs> newHandler, comparand, originalHandler = deviceAdded;
				do
				{
					comparand = originalHandler;
					newHandler = (EventHandler<DeviceEventArgs>) Delegate.Combine(comparand, value);
					originalHandler = Threading.Interlocked.CompareExchange(ref deviceAdded, newHandler, comparand);
				} while (originalHandler != comparand);
			}
			remove
			{
				EventHandler<DeviceEventArgs> newHandler, comparand, originalHandler = deviceAdded;
				do
				{
					comparand = originalHandler;
					newHandler = (EventHandler<DeviceEventArgs>) Delegate.Remove(comparand, value);
					originalHandler = Threading.Interlocked.CompareExchange(ref deviceAdded, newHandler, comparand);
				} while (originalHandler != comparand);
			}
		}
		public event EventHandler<DeviceEventArgs> DeviceRemoved
		{
			add
			{
				EventHandler<DeviceEventArgs> newHandler, comparand, originalHandler = deviceRemoved;
				do
				{
					comparand = originalHandler;
					newHandler = (EventHandler<DeviceEventArgs>) Delegate.Combine(comparand, value);
					originalHandler = Threading.Interlocked.CompareExchange(ref deviceRemoved, newHandler, comparand);
				} while (originalHandler != comparand);
			}
			remove
			{
				EventHandler<DeviceEventArgs> newHandler, comparand, originalHandler = deviceRemoved;
				do
				{
					comparand = originalHandler;
					newHandler = (EventHandler<DeviceEventArgs>) Delegate.Remove(comparand, value);
					originalHandler = Threading.Interlocked.CompareExchange(ref deviceRemoved, newHandler, comparand);
				} while (originalHandler != comparand);
			}
		}

		#endregion

		private readonly Dictionary<byte, Device> items = new Dictionary<byte, Device>();
		private EventHandler<DeviceEventArgs> deviceAdded;
		private EventHandler<DeviceEventArgs> deviceRemoved;

		public void Add(Device item)
		{
			// Dictionary.Add throws on a duplicate address, so no event is raised in that case;
			// the event's index carries the address.
			items.Add(item.Address, item);
			OnDeviceAdded(this, new ItemEventArgs<Device>(item.Address, item));
		}
		public void Clear()
		{
			// Keys are copied first because Remove changes the dictionary, which would break a
			// live enumeration over it.
			foreach (var address in new List<byte>(items.Keys))
				Remove(items[address]);
		}
		public bool Contains(Device item)
		{
			Device device;
			// Matches only when the device stored at item's address is item itself, not just any
			// device sharing that address.
			return item != null && items.TryGetValue(item.Address, out device) && device == item;
		}
		public void CopyTo(Device[] array, int arrayIndex)
		{
			items.Values.CopyTo(array, arrayIndex);
		}
		public int Count => items.Count;
		public bool IsReadOnly => false;
		public bool Remove(Device item)
		{
			bool result;
			if (item != items[item.Address])
				return false;
			try
			{
				result = items.Remove(item.Address);
			}
			finally
			{
				// Runs in finally so DeviceRemoved is raised even if the dictionary removal
				// throws.
				OnDeviceRemoved(this, new ItemEventArgs<Device>(item.Address, item));
			}
			return result;
		}
		public Device this[byte address]
		{
			// Returns null for an empty address rather than throwing.
			get { return items.ContainsKey(address) ? items[address] : null; }
			set
			{
				if (items[address] == value) return;
				Remove(items[address]);
				value.Address = address;
				Add(value);
			}
		}

		#region IEnumerable<Device> Members

		IEnumerator<Device> IEnumerable<Device>.GetEnumerator()
		{
			return items.Values.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.Values.GetEnumerator();
		}

		#endregion

		private void OnDeviceAdded(object sender, ItemEventArgs<Device> e)
		{
			try
			{
				// Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
				// between the check and the call.
				var handler = deviceAdded;
				if (handler == null) return;
				handler(sender, new DeviceEventArgs(e.Item));
			}
			catch (Exception exception)
			{
				Diagnostics.Trace.TraceWarning("{0} caught {1}: {2}", GetType().Name,
					exception.GetType().Name, exception.Message);
			}
		}
		private void OnDeviceRemoved(object sender, ItemEventArgs<Device> e)
		{
			try
			{
				var handler = deviceRemoved;
				if (handler == null) return;
				handler(sender, new DeviceEventArgs(e.Item));
			}
			catch (Exception exception)
			{
				Diagnostics.Trace.TraceWarning("{0} caught {1}: {2}", GetType().Name,
					exception.GetType().Name, exception.Message);
			}
		}
	}
}
