/*
 * Keeps a collection of Device objects in step with the addresses that answer on an I2C adapter,
 * and passes speed, reads, writes, scans and flushes through to the wrapped IBusAccess. A scan
 * first marks the known devices at the scanned addresses as problems. It then creates or keeps a
 * device for each address the adapter reports, clearing that device's mark, and finally drops
 * every device still marked. New devices are built from the DeviceTypes descriptor registered for
 * their address, and a failed Read or Write rescans that one address. Adapter transaction events
 * go to the device at the event's address and are then raised again from the bus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pin;
using System.Linq;
using System.Runtime.CompilerServices;

namespace System.IO.I2C
{
	public  class Bus:IBusAccess
	{
		private readonly System.IO.I2C.IBusAccess busAccess;
		/// <summary>
		/// One descriptor per address; AddDevice uses it to choose the device class, and Scan
		/// probes only these keys when ScanDefinedOnly is set.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<Byte,System.IO.I2C.DeviceDescriptor> deviceTypes=new System.Collections.Generic.Dictionary<Byte,System.IO.I2C.DeviceDescriptor>();
		private bool scanDefinedOnly;
		private readonly System.IO.I2C.DeviceCollection devices;
		/// <summary>
		/// Devices not yet confirmed by the current scan: the Mark methods fill it, AddDevice takes
		/// out devices that answered, and RemoveProblemDevices empties it, so it holds entries only
		/// while a scan runs.
		/// </summary>
		private readonly System.Collections.Generic.List<Device> problemList=new System.Collections.Generic.List<Device>();

		public Bus(IBusAccess access,bool registerEvents)
		{
			busAccess=access;
			devices=new DeviceCollection();
			if(registerEvents)
			{
				// Without this subscription devices never get OnTransaction calls and the bus
				// never raises I2CTransaction.
				busAccess.I2CTransaction+=this.busAccess_I2CTransaction;
			}
		}
		public System.IO.I2C.BusSpeed Speed
		{
			get
			{
				return busAccess.Speed;
			}
			set
			{
				busAccess.Speed=value;
			}
		}


		public bool ScanDefinedOnly
		{
			get
			{
				return scanDefinedOnly;
			}
			set
			{
				scanDefinedOnly=value;
			}
		}


		public System.Collections.Generic.Dictionary<Byte,System.IO.I2C.DeviceDescriptor> DeviceTypes
		{
			get
			{
				return deviceTypes;
			}
		}


		public System.IO.I2C.IBusAccess Adapter
		{
			get
			{
				return busAccess;
			}
		}


		public System.IO.I2C.DeviceCollection Devices
		{
			get
			{
				return devices;
			}
		}
		/// <summary>
		/// Scan runs first so that Update works on the devices that were just found.
		/// </summary>
		public void Initialize()
		{
			this.Scan();
			this.Update();
		}
		/// <summary>
		/// scans the bus for devices and builds the deviceList
		/// </summary>
		public void Scan()
		{
			// When set, only addresses with a descriptor are probed, so devices at other addresses
			// are neither added nor removed.
			if(scanDefinedOnly)
			{
				// collect all defined devices and test them for availability, add them or remove them from devices
				var addresses=new byte[deviceTypes.Keys.Count];
				deviceTypes.Keys.CopyTo(addresses,0);
				MarkDevicesAsProblems(addresses);
				AddScannedDevices(this.busAccess.Scan(addresses));
				RemoveProblemDevices(problemList);
			}
			else
			{
				MarkAllDevicesAsProblems();
				AddScannedDevices(this.busAccess.Scan());
				RemoveProblemDevices(problemList);
			}
		}

		/// <summary>
		/// scans the bus (only according to scanAddressMasks) and builds the affectedDevice Collection accordingly
		/// </summary>
		public void Scan(params Byte[] addressMasks)
		{
			MarkDevicesAsProblems(addressMasks);
			AddScannedDevices(this.busAccess.Scan(addressMasks));
			RemoveProblemDevices(problemList);
		}


		public void Update()
		{
			foreach(var device in Devices)
			{
				if(!device.Update())
				{
					System.Diagnostics.Trace.TraceWarning("{0}: {1} was not able to update",GetType().Name,device.GetType().Name,device.Text);
				}
			}
		}
		public void Commit()
		{
		}

	    /// <summary>
	    /// On failure the address is rescanned, so a device that no longer answers is removed from
	    /// Devices; the false result is still returned.
	    /// </summary>
	    public bool Write(Byte deviceAddress, Byte[] data, Int32 offset, Int32 count)
	    {
	        bool success;
	        success=busAccess.Write(deviceAddress,data,offset,count);
	        if(!success)
	        {
	            Scan(deviceAddress);
	        }
	        return success;
	    }
	    /// <summary>
	    /// Same rescan on failure as Write.
	    /// </summary>
	    public bool Read(Byte deviceAddress,Byte[] data,Int32 offset,Int32 count)
        {
            bool success;
            success=busAccess.Read(deviceAddress,data,offset,count);
            if(!success)
            {
                Scan(deviceAddress);
            }
            return success;
        }
        /// <summary>
        /// The explicit interface members call the adapter directly with no rescan, so callers
        /// holding the bus as IBusAccess leave the device bookkeeping untouched.
        /// </summary>
        byte[] IBusAccess.Scan()
        {
            return busAccess.Scan();
        }
        byte[] IBusAccess.Scan(params Byte[] addressMasks)
        {
            return busAccess.Scan(addressMasks);

        }

        bool IBusAccess.Write(Byte addr,Byte[] data,Int32 offset,Int32 count)
        {
            return busAccess.Write(addr,data,offset,count);
        }
        bool IBusAccess.Read(Byte addr, Byte[] data,Int32 offset,Int32 count)
        {
            return busAccess.Read(addr,data,offset,count);
        }
        void IBusAccess.Flush()
        {
            busAccess.Flush();
        }

		private void AddScannedDevices(Byte[] addresses)
		{
			for(int i=0;i<addresses.Length;i++)
			{
				AddDevice(addresses[i]);
			}
		}
		private void AddDevice(byte deviceAddress)
		{
			var descriptor=new DeviceDescriptor();
			if(deviceTypes.ContainsKey(deviceAddress))
					{
						descriptor=deviceTypes[deviceAddress];
						// Teste obs schon ein deklariertes Device gibt oder es durch ein falsches vorhanden ist
						if(devices[deviceAddress]!=null)
						{
							// A descriptor whose Type differs from the existing device's class
							// replaces that device: it is unmarked and removed, so a device of the
							// right type is created below.
							if(devices[deviceAddress].GetType()!=descriptor.Type)
							{
								problemList.Remove(devices[deviceAddress]);
								devices.Remove(devices[deviceAddress]);
							}
						}

						if(devices[deviceAddress]==null)
						{
							var device=Device.Create(deviceAddress,descriptor);
							devices.Add(device);
							device.Bus=this;
							return;
						}
						// An existing device of the matching type stays; clearing its mark keeps
						// RemoveProblemDevices from dropping it.
						problemList.Remove(devices[deviceAddress]);
					}
					else
					{
						// With no descriptor, an existing device is kept whatever its class; only
						// an empty address gets a new device, built from a default
						// DeviceDescriptor.
						if(devices[deviceAddress]==null)
						{
							var device=Device.Create(deviceAddress,descriptor);
							devices.Add(device);
							device.Bus=this;
							return;
						}
						problemList.Remove(devices[deviceAddress]);
					}
		}
		private void MarkAllDevicesAsProblems()
		{
			foreach(var device in devices)
			{
				problemList.Add(device);
			}
		}
		private void MarkDevicesAsProblems(params Byte[] addresses)
		{
			if(addresses!=null)
			{

				for(int i=0;i<addresses.Length;i++)
				{
				    if(this.Devices[addresses[i]]!=null)
				    {
				        problemList.Add(Devices[addresses[i]]);
				    }
				}

			}

		}
		private void RemoveProblemDevices(System.Collections.Generic.List<Device> problems)
		{
			foreach(var device in problems)
			{
				devices.Remove(device);
			}
			// Clearing after removal leaves the list empty for the next scan.
			problems.Clear();
		}

        void busAccess_I2CTransaction(object sender, TransactionEventArgs e)
        {
            IDeviceEvents device=devices[e.Address];
            if(device!=null)
            {
                device.Transaction(e);
            }
            // Raised again even when no device sits at the event's address.
            this.OnI2CTransaction(sender,e);

        }




		protected void OnI2CTransaction(object sender, TransactionEventArgs args)
		{

			try
			{
				var handler = this.I2CTransaction;

				if(handler==null)
				{
					return;
				}

				// Subscribers see the bus as sender rather than the adapter; an exception they
				// throw is traced and swallowed, so it never reaches the adapter.
				handler(this,args);
			}
			catch(Exception x)
			{
				Trace.TraceError("{0}: Error executing an instanceHandler on event {1}: {2}",GetType().Name, x.GetType().Name, x.Message);
			}
		}
        public event EventHandler<TransactionEventArgs> I2CTransaction;
	}
}
