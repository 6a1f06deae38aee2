/*
 * Base for I2C I/O expanders that exposes one Pin object per line in Pins. Each Pin forwards cache
 * reads and commits to the owning device's four abstract methods, passing its list position as the
 * pin index.
 */
using System.IO.Pin;

namespace System.IO.I2C
{
	public abstract class IoExpanderBase : Device, IOExpander
	{
		private PinCollection pins = new PinCollection();
		public PinCollection Pins
		{
			get { return pins; }
			protected set { pins = value; }
		}

		public IoExpanderBase(byte address)
			: this(address, 0)
		{
		}
		public IoExpanderBase(byte address, int pinCount)
			: base(address)
		{
			// Pins are created in order, so each pin's list position is the index later passed to
			// the read and write methods.
			for (var i = 0; i < pinCount; i++)
				pins.Add(new Pin(this));
		}

		public class Pin : PinBase
		{
			private readonly IoExpanderBase device;

			public Pin(IoExpanderBase device)
			{
				this.device = device;
			}

			/// <summary>
			/// Recomputed on each access from the pin's position in the owning device's list.
			/// </summary>
			public int Index => device.pins.IndexOf(this);

			public new PinDirection CachedDirection
			{
				get { return base.CachedDirection; }
				set { base.CachedDirection = value; }
			}
			public new PinState CachedState
			{
				get { return base.CachedState; }
				set { base.CachedState = value; }
			}

			protected override void UpdateDirection()
			{
				// Update methods read from the device into the cache; Commit methods write the
				// cache back to the device.
				CachedDirection = device.ReadPinDirection(Index);
			}
			protected override void CommitDirection()
			{
				device.WritePinDirection(Index, CachedDirection);
			}
			protected override void UpdateState()
			{
				CachedState = device.ReadPinState(Index);
			}
			protected override void CommitState()
			{
				device.WritePinState(Index, CachedState);
			}
			protected override void OnDirectionChanged()
			{
				base.OnDirectionChanged();
			}
			protected override void OnStateChanged()
			{
				base.OnStateChanged();
			}
			public override string ToString()
			{
				return string.Format("Pin {0} @ {1}", Index, device);
			}
		}

		protected abstract PinDirection ReadPinDirection(int index);
		protected abstract void WritePinDirection(int index, PinDirection direction);
		protected abstract PinState ReadPinState(int index);
		protected abstract void WritePinState(int index, PinState state);
	}
}
