/*
 * Reads one 18-byte pipe record in little-endian order. The BinaryReader constructor leaves the
 * reader just past the record, which lets a caller parse consecutive records. The byte-array
 * constructor starts a new reader at offset 0.
 */
using System;
using System.IO;

namespace System.IO.Usb
{
    /// <summary>
    /// Parses into the USBD_PIPE_INFORMATION structure
    /// </summary>
    public class UsbdPipeInformation
    {
        private readonly ushort _maximumPacketSize;
        private readonly byte _endpointAddress;
        private readonly byte _interval;
        private readonly USBD_PIPE_TYPE _pipeType;
        private readonly nint _pipeHandle;
        private readonly uint _maximumTransferSize;
        private readonly uint _pipeFlags;

        public ushort MaximumPacketSize => _maximumPacketSize;
        public byte EndpointAddress => _endpointAddress;
        public byte Interval => _interval;
        public USBD_PIPE_TYPE PipeType => _pipeType;
        public nint PipeHandle => _pipeHandle;
        public uint MaximumTransferSize => _maximumTransferSize;
        public uint PipeFlags => _pipeFlags;

        public UsbdPipeInformation(byte[] buf) : this(new BinaryReader(new MemoryStream(buf)))
        {
        }

        public UsbdPipeInformation(BinaryReader br)
        {
            _maximumPacketSize = br.ReadUInt16();
            _endpointAddress = br.ReadByte();
            _interval = br.ReadByte();
            // The pipe type takes two bytes and is cast straight to USBD_PIPE_TYPE, so a value
            // that matches no named member is kept as an unnamed enum value.
            _pipeType = (USBD_PIPE_TYPE)br.ReadUInt16();
            _pipeHandle = new IntPtr(br.ReadInt32());
            _maximumTransferSize = br.ReadUInt32();
            _pipeFlags = br.ReadUInt32();
        }
    }
}
