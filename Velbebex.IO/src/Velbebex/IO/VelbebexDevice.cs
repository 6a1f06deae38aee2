using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Velbebex.IO
{
	/// <summary>Represents a USB device.</summary>
	public abstract class VelbebexDevice : IDisposable
	{
		//dictionary for firmware download
		static readonly Dictionary<string, FirmwareLoader> _supportedFiles = new Dictionary<string, FirmwareLoader>();

		//operation flags
		bool _flagAbortPending;
		bool _flagRetrySucceededOperationRequired;

		//private fields for read/write properties
		DeviceStates _deviceState;
		int _pipeCount;

		//per-pipe synchronization objects
		object[] _syncObjects;

		//read/write operation keepers
		PipeOperations[] _pipeOperations;

		//minimum internal buffer size for BulkIn()
		const int _minimumInternalBufferSize = 16 * 1024; //16KB

		//maximum internal buffer size for BulkIn()
		const int _maximumInternalBufferSize = 1 * 1024 * 1024; //1MB

		//async I/O temporary storages
		object[] _bulkInSyncObjects;
		byte[][] _asyncBuffers;

		/// <summary>Operations that can be running on a pipe.</summary>
		public enum PipeOperations : int
		{
			Idle = 0,
			Read = 1,
			Write = 2,
			Abort = 3,
		}

		protected VelbebexDevice()
		{
			_flagAbortPending = true;
			_flagRetrySucceededOperationRequired = true;
		}

		/// <summary>Opens the device, and attempts to acquire handles used for I/O.</summary>
		public abstract DeviceStates Open();
		/// <summary>Closes the device. Handle it carefully since rebuilding handle is not instantaneous.</summary>
		public abstract void Close();
		/// <summary>The device vendor ID.</summary>
		public abstract int GetVID();
		/// <summary>The device product ID.</summary>
		public abstract int GetPID();
		/// <summary>The device product number.</summary>
		public abstract int GetDID();
		/// <summary>Gets the number of available pipes for data transfer.</summary>
		public abstract int GetPipeCount();
		/// <summary>Obtains the device's serial string.</summary>
		public abstract string GetSerialString();
		/// <summary>Obtains the device's USB version.</summary>
		public abstract Version GetUsbVersion();
		/// <summary>Sends data to the device for it to load firmware.</summary>
		internal abstract VelbebexStatus DownloadFirmware(IntelHexRecord[] records);
		/// <summary>Reads data from the specified pipe.</summary>
		unsafe internal abstract VelbebexStatus ReadPipe(int pipeNumber, byte* buf, int count);
		/// <summary>Writes data to the specified pipe.</summary>
		unsafe internal abstract VelbebexStatus WritePipe(int pipeNumber, byte* buf, int count);
		/// <summary>Cancels all pending I/O operations in the specified pipe.</summary>
		public abstract VelbebexStatus AbortPipe(int pipeNumber);
		/// <summary>Resets the specified pipe.</summary>
		public abstract VelbebexStatus ResetPipe(int pipeNumber);
		/// <summary>Discards the data cached in the specified pipe.</summary>
		public abstract VelbebexStatus FlushPipe(int pipeNumber);

		static Dictionary<string, FirmwareLoader> SupportedFiles
		{
			get { return _supportedFiles; }
		}

		private static int CountDevices()
		{
			return Usb.VelbebexUsbDevice2_WinUsb.Enumerate().Length;
		}
		private static int CountDevicesMatching(params ushort[] productIds)
		{
			return Usb.VelbebexUsbDevice2_WinUsb.FindDevices(productIds).Length;
		}
		public static VelbebexDevice[] Enumerate()
		{
			List<VelbebexDevice> list = new List<VelbebexDevice>();

			list.AddRange(Usb.VelbebexUsbDevice2_WinUsb.Enumerate());

			return list.ToArray();
		}
		private static VelbebexDevice[] EnumerateMatching(params ushort[] productIds)
		{
			List<VelbebexDevice> list = new List<VelbebexDevice>();

			list.AddRange(Usb.VelbebexUsbDevice2_WinUsb.FindDevices(productIds));

			return list.ToArray();
		}

		///<summary>Releases the resources used by this <see cref="VelbebexDevice" />.</summary>
		~VelbebexDevice()
		{
			//this function is a fail-safe measure
			if (DeviceState != DeviceStates.None)
				Close();
		}

		bool RetrySucceededOperationRequired
		{
			get { return _flagRetrySucceededOperationRequired; }
			set { _flagRetrySucceededOperationRequired = value; }
		}

		bool AbortPending
		{
			get { return _flagAbortPending; }
			set { _flagAbortPending = value; }
		}

		/// <summary>Gets the operational state of this <see cref="Velbebex.IO.VelbebexDevice" />.</summary>
		public DeviceStates DeviceState
		{
			get { return _deviceState; }
			protected set { _deviceState = value; }
		}

		/// <summary>Gets or sets the number of available pipes for data transfer.</summary>
		internal int PipeCount
		{
			get { return _pipeCount; }
			set
			{
				// Setting the same count again does nothing, so the pipe state is kept.
				if (_pipeCount != value)
				{
					_pipeCount = value;

					// InitializePipes throws away all per-pipe locks, operation states and
					// buffers. Changing the count while any pipe is busy leaves those callers
					// holding the old objects.
					OnPipeCountChanged(this, null);
				}
			}
		}

		/// <summary>Releases all resources used by this <see cref="Velbebex.IO.VelbebexDevice" />.</summary>
		public virtual void Dispose()
		{
			Close();
		}

		/// <summary>Closes and reopens the device. </summary>
		public virtual DeviceStates ReOpen()
		{
			Close();
			// Open runs even when Close left the device in a non-None state, and its result is
			// returned to the caller.
			return Open();
		}

		/// <summary>Instantiates another <see cref="Velbebex.IO.VelbebexDevice" /> referencing this device.</summary>
		public virtual VelbebexDevice NewHandle()
		{
			return null;
		}

		[Obsolete("Use GetPipeCount")]
		private int GetEndpointCount()
		{
			return GetPipeCount();
		}

		PipeOperations GetCurOperation(int pipeNumber)
		{
			object sync_obj = _syncObjects[pipeNumber];

			bool locked = false;
			try
			{
				Monitor.Enter(sync_obj, ref locked);

				return _pipeOperations[pipeNumber];
			}
			finally
			{
				if (locked) Monitor.Exit(sync_obj);
			}
		}

		internal virtual bool SupportsAbort
		{
			get { return false; }
		}

		public virtual VelbebexStatus DownloadFirmware(string filename)
		{
			using (Stream stream = File.OpenRead(filename))
			{
				return DownloadFirmware(filename, stream);
			}
		}

		internal virtual VelbebexStatus DownloadFirmware(Stream stream)
		{
			const string FORMAT_UNSUPPORTED_HEX = "Failed to process .HEX file. ({0})";

			//.HEX FILE
			IntelHexRecord[] records;

			try
			{
				records = IntelHexRecord.ParseStream(stream);
			}
			catch (Exception ex)
			{
				// Any parse failure is rethrown as IOException with the original kept as the inner
				// exception, so callers only have to catch one type.
				throw new IOException(string.Format(CultureInfo.InvariantCulture, FORMAT_UNSUPPORTED_HEX, ex.Message), ex);
			}

			return DownloadFirmware(records);
		}

		public virtual VelbebexStatus DownloadFirmware(string filename, Stream stream)
		{
			const string FORMAT_UNSUPPORTED_FILETYPE = "This BootProcessor does not support files of type '{0}'.";

			//filename
			string filetype = Path.GetExtension(filename).ToLower(CultureInfo.InvariantCulture);

			//検索
			if (_supportedFiles.ContainsKey(filetype))
			{
				// The loader found by extension can still turn down that extension. In that case
				// the code falls through, and a ".hex" file goes to the built-in parser.
				if (_supportedFiles[filetype].Supports(filetype))
					return DownloadFirmware(_supportedFiles[filetype].Convert(filename, stream));
			}

			//.HEX FILE
			if (filetype == ".hex")
				return DownloadFirmware(IntelHexRecord.ParseStream(stream));

			//fail
			throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, FORMAT_UNSUPPORTED_FILETYPE, filetype));
		}

		public virtual VelbebexStatus AbortOperation(int pipeNumber)
		{
			// ValidateState throws unless the state is Normal, so a closed or removed device never
			// reaches the pipe arrays.
			ValidateState();

			object sync_obj = _syncObjects[pipeNumber];

			bool locked = false;
			try
			{
				Monitor.Enter(sync_obj, ref locked);

				//exit if there're no operations working on this pipe
				if (_pipeOperations[pipeNumber] == PipeOperations.Idle)
					return VelbebexStatus.Success; //success

				//abort simply if this operation is atomic
				if (_pipeOperations[pipeNumber] == PipeOperations.Abort)
				{
					AbortPipe(pipeNumber);

					Thread.Sleep(1);

					// Monitor.Wait drops the pipe lock while it waits, so the running operation
					// can take it, finish, and pulse from SetPipeOperation or TrySetPipeOperation.
					// True means a pulse came within 40ms, false means the wait timed out.
					if (Monitor.Wait(_syncObjects[pipeNumber], 40))
						return VelbebexStatus.Success;
					else
						return VelbebexStatus.OperationTimedOut;
				}

				//prepare for atomic operation
				_pipeOperations[pipeNumber] = PipeOperations.Abort;

				//notify the running operation, backoff and wait for 40ms
				Monitor.Pulse(_syncObjects[pipeNumber]);

				Thread.Sleep(1);

				// This first wait lets the running read or write see the Abort marker and return
				// to Idle by itself. Only if no pulse comes within 40ms does the code go on to
				// cancel the transfer with AbortPipe.
				if (Monitor.Wait(_syncObjects[pipeNumber], 40))
					return VelbebexStatus.Success;

				//abort, backoff and wait for 40ms
				AbortPipe(pipeNumber);

				Thread.Sleep(1);

				if (Monitor.Wait(_syncObjects[pipeNumber], 40))
					return VelbebexStatus.Success;
				else
					return VelbebexStatus.OperationTimedOut;
			}
			finally
			{
				if (locked) Monitor.Exit(sync_obj);
			}
		}

		/// <summary>Ends the pending operations of every pipe.</summary>
		public void CancelIo()
		{
			for (int i = 0; i < PipeCount; i++)
				AbortOperation(i);
		}

		public virtual unsafe VelbebexStatus ReadPipe(int pipeNumber, byte[] buf, int offset, int count)
		{
			const string OFFSET = "offset";

			//paramcheck
			if (buf == null)
				throw new ArgumentNullException("buf");

			if (count == 0)
				return VelbebexStatus.Success;

			// This check assumes offset and count are not negative. offset 0 with count 0 on an
			// empty array returns above, before &buf[offset] could throw.
			if (offset + count > buf.Length)
				throw new ArgumentOutOfRangeException(OFFSET, OFFSET);

			//interrupt
			fixed (byte* buf_ptr = &buf[offset])
			{
				// For byte[] the element size is 1, so the byte count equals count. The pointer is
				// pinned only for the length of this call.
				return ReadPipe(pipeNumber, buf_ptr, count * Marshal.SizeOf(buf.GetType().GetElementType()));
			}
		}

		/// <summary>Read, without raising exceptions.</summary>
		public VelbebexStatus BulkIn(int pipeNumber, Array buf, int offset, int count)
		{
			//locking
			object sync_obj = _bulkInSyncObjects[pipeNumber];

			//use async buffer for unknown use cases
			//only one read operation per pipe is permitted
			bool locked = false;
			try
			{
				//lock into this region
				Monitor.Enter(sync_obj, ref locked);

				//order
				VelbebexStatus status = VelbebexStatus.Success; //success

				//preparation
				int elem_size = Marshal.SizeOf(buf.GetType().GetElementType());

				//count to bytes
				int buf_start_bytes = (offset) * elem_size;
				int total_bytes = (count) * elem_size;

				//determine asyncbuffer size
				int internal_buffer_bytes = Math.Min(Math.Max(total_bytes, _minimumInternalBufferSize), _maximumInternalBufferSize); 

				//realloc
				if (_asyncBuffers[pipeNumber] == null || _asyncBuffers[pipeNumber].Length < internal_buffer_bytes)
					_asyncBuffers[pipeNumber] = new byte[internal_buffer_bytes];

				//internal copy buffer
				int buf_pos = buf_start_bytes;
				int copy_size;

				for (; total_bytes > 0; total_bytes -= copy_size)
				{
					//copy_sizeは続行可能なら得られたデータ数と同じになる
					copy_size = Math.Min(total_bytes, _asyncBuffers[pipeNumber].Length);

					//read
					status = ReadPipe(pipeNumber, _asyncBuffers[pipeNumber], 0, copy_size);

					//fail
					if (status != VelbebexStatus.Success)
						break;

					//copy
					Buffer.BlockCopy(_asyncBuffers[pipeNumber], 0, buf, buf_pos, copy_size);

					//bufpos
					buf_pos += copy_size;
				}

				return status;
			}
			finally
			{
				//unlock region
				if (locked) Monitor.Exit(sync_obj);
			}
		}

		public virtual unsafe VelbebexStatus WritePipe(int pipeNumber, byte[] buf, int offset, int count)
		{
			const string OFFSET = "offset";

			//paramcheck
			if (buf == null)
				throw new ArgumentNullException("buf");

			if (count == 0)
				return VelbebexStatus.Success;

			if (offset + count > buf.Length)
				throw new ArgumentOutOfRangeException(OFFSET, OFFSET);

			//interrupt
			fixed (byte* buf_ptr = &buf[offset])
			{
				return WritePipe(pipeNumber, buf_ptr, count * Marshal.SizeOf(buf.GetType().GetElementType()));
			}
		}

		/// <summary>Writes count elements of an array of any primitive type, starting at offset.</summary>
		public VelbebexStatus BulkOut(int pipeNumber, Array buf, int offset, int count)
		{
			int elem_size = Marshal.SizeOf(buf.GetType().GetElementType());
			byte[] bytes = new byte[count * elem_size];
			Buffer.BlockCopy(buf, offset * elem_size, bytes, 0, bytes.Length);
			return WritePipe(pipeNumber, bytes, 0, bytes.Length);
		}

		internal void ValidateState()
		{
			// A state value outside these four is let through without an exception.
			if (DeviceState == DeviceStates.Normal)
				return;

			if (DeviceState == DeviceStates.Locked)
				throw new InvalidOperationException("Device is still under operation.");

			if (DeviceState == DeviceStates.None)
				throw new InvalidOperationException("Device is not opened yet.");

			if (DeviceState == DeviceStates.Removed)
				throw new InvalidOperationException("Device was removed.");
		}

		internal bool TrySetPipeOperation(int pipeNumber, PipeOperations next)
		{
			bool result;

			object sync_obj = _syncObjects[pipeNumber];

			bool locked = false;
			try
			{
				Monitor.Enter(sync_obj, ref locked);

				// An operation only starts from Idle. Read, Write and Abort all block a new one
				// until SetPipeOperation puts the pipe back to Idle.
				if (_pipeOperations[pipeNumber] != PipeOperations.Idle)
					return false;

				//go
				_pipeOperations[pipeNumber] = next;

				//wake up a waiting AbortOperation()
				Monitor.Pulse(_syncObjects[pipeNumber]);

				result = true;
			}
			finally
			{
				if (locked) Monitor.Exit(sync_obj);
			}

			return result;
		}

		internal void SetPipeOperation(int pipeNumber, PipeOperations operation)
		{
			object sync_obj = _syncObjects[pipeNumber];

			bool locked = false;
			try
			{
				Monitor.Enter(sync_obj, ref locked);

				_pipeOperations[pipeNumber] = operation;

				//wake up a waiting AbortOperation()
				Monitor.Pulse(_syncObjects[pipeNumber]);
			}
			finally
			{
				if (locked) Monitor.Exit(sync_obj);
			}
		}

		/// <summary>Returns the current operation on a pipe.</summary>
		internal PipeOperations FetchPipeOperation(int pipeNumber)
		{
			object sync_obj = _syncObjects[pipeNumber];

			bool locked = false;
			try
			{
				//begin critical section
				Monitor.Enter(sync_obj, ref locked);

				return _pipeOperations[pipeNumber];
			}
			finally
			{
				if (locked) Monitor.Exit(sync_obj);
			}
		}

		internal void InitializePipes()
		{
			// All four arrays are sized from _pipeCount. A pipe number at or above it throws
			// IndexOutOfRangeException in every per-pipe method.
			_syncObjects = new object[_pipeCount];
			_pipeOperations = new PipeOperations[_pipeCount];

			_bulkInSyncObjects = new object[_pipeCount];
			_asyncBuffers = new byte[_pipeCount][];

			for (int i = 0; i < _pipeCount; i++)
			{
				_syncObjects[i] = new object();

				_pipeOperations[i] = PipeOperations.Idle;

				_bulkInSyncObjects[i] = new object();

				_asyncBuffers[i] = null; //reset when read async is called
			}
		}

		/// <summary>Raises the <see cref="EPCountChanged" /> event.</summary>
		internal virtual void OnPipeCountChanged(object sender, EventArgs e)
		{
			InitializePipes();

			EventHandler handler = EPCountChanged;

			if (handler == null)
				return;

			//raise
			handler(sender, e);
		}

		/// <summary>Occurs when the number of endpoint changes.</summary>
		event EventHandler EPCountChanged;
	}
}
