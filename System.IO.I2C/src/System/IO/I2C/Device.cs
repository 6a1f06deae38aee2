/*
 * Base class for a device at one bus address, created by reflection and doing its reads and writes
 * through the Bus it belongs to. Assigning Bus moves the device between bus collections, with
 * virtual hooks around the change, and the bus forwards transaction events to OnTransaction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pin;

namespace System.IO.I2C
{
	public class Device:IDeviceEvents
	{
		/// <summary>
		/// Valid addresses run from 0x00 to 0x7F inclusive, so setting 0x80 throws.
		/// </summary>
		private readonly static AddressRange AddressBoundaries = new AddressRange(0x00,0x7F);
		private System.IO.I2C.Bus bus;
		private System.Byte address;
		

		public static T Create<T>(Byte address) where T:Device
		{
			return (T)Activator.CreateInstance(typeof(T),address);
		}
		public static Device Create(Byte address,Type type)
		{
			return (Device)Activator.CreateInstance(type,address);
		}
		public static Device Create(Byte address, DeviceDescriptor descriptor)
		{
			Device device;
			// With Args, the constructor receives the address first and then the Args in order;
			// Args {5, true} calls a constructor with (address, 5, true).
			if(descriptor.Args!=null)
			{
				var constructorArgs=new Object[1+descriptor.Args.Length];
				constructorArgs[0]=address;

				Array.Copy(descriptor.Args,0,constructorArgs,1,descriptor.Args.Length);
				device=(Device)Activator.CreateInstance(descriptor.Type,constructorArgs);
			}
			else
			{
				device=(Device)Activator.CreateInstance(descriptor.Type,address);
			}
			device.Text=descriptor.Text;

			return device;
		}
		public Device(byte address)
		{
			this.address = address;
		}
		public System.IO.I2C.Bus Bus
		{
			get
			{
				return this.bus;
			}
			set
			{
				// The device leaves the old bus's collection before joining the new one, with
				// OnBusChanging and OnBusChanged on either side; assigning the same bus does
				// nothing.
				if(this.bus!=value)
				{
					this.OnBusChanging(this,null);
					if(bus!=null)
					{
						bus.Devices.Remove(this);
					}

					bus=value;
					if(bus!=null)
					{
						bus.Devices[address]=this;
					}

					this.OnBusChanged(this, null);
				}
			}
		}
		public System.Byte Address
		{
			get
			{
				return address;
			}
			set
			{
				if(AddressBoundaries.IsOutside(value))
				{
					throw new ArgumentOutOfRangeException(nameof(value));
				}
				if(address!=value)
				{

					address=value;
				}

			}
		}
		public string Text
		{
			get;
			set;
		}
		public override string ToString()
		{
			return String.Format("{0} with address 0x{1:X2}",this.GetType().Name,this.Address);
		}
		public virtual bool Update()
		{
			return true;
		}
		public virtual bool Commit()
		{
			return true;
		}
		/// <summary>
		/// These need Bus to be set, and because they go through Bus.Write and Bus.Read, a failure
		/// rescans this device's address.
		/// </summary>
		public bool Write(Byte[] data,Int32 offset,Int32 count)
		{
			return this.bus.Write(this.address,data,offset,count);
		}
		public bool Write(params Byte[] data)
		{
			return this.bus.Write(this.address,data,0,data.Length);
		}
        public bool Read(Byte[] data,Int32 offset,Int32 count)
        {
            return this.bus.Read(this.address,data,offset,count);
        }
        public bool Read(int count,out Byte[] data)
        {
            data=new Byte[count];
            return this.bus.Read(this.address, data, 0, count);
            }
        /// <summary>
        /// The bytes read are discarded; only the success result is returned.
        /// </summary>
        public bool Read(int count)
        {
           return this.bus.Read(this.address, new Byte[count], 0, count);
            }

		protected virtual void OnBusChanging(object sender, EventArgs args)
		{

		}
		protected virtual void OnBusChanged(object sender,EventArgs args)
		{

		}
		void IDeviceEvents.Transaction(TransactionEventArgs args)
		{
		    this.OnTransaction(args);
		}
		protected virtual void OnTransaction(TransactionEventArgs args)
		{
		
		}

	}
}
