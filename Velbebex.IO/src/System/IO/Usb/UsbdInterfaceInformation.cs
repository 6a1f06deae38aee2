/*
 * Decodes an interface record, and the pipe records after it, from one byte buffer by reading
 * fields in fixed order with a BinaryReader, which is always little-endian. The same reader is
 * passed to UsbdPipeInformation for each pipe, so every pipe record must follow the 16-byte header
 * without gaps.
 */
using System;
using System.IO;

namespace System.IO.Usb
{
    public class UsbdInterfaceInformation
    {
        private readonly ushort _length;
        private readonly byte _interfaceNumber;
        private readonly byte _alternateSetting;
        private readonly byte _class;
        private readonly byte _subClass;
        private readonly byte _protocol;
        private readonly byte _reserved;
        private readonly nint _interfaceHandle;
        private readonly uint _numberOfPipes;
        private readonly UsbdPipeInformation[] _pipes;

        public ushort Length
            => _length;

        public byte InterfaceNumber
            => _interfaceNumber;

        public byte AlternateSetting
            => _alternateSetting;

        public byte Class
            => _class;

        public byte SubClass
            => _subClass;

        public byte Protocol
            => _protocol;

        public byte Reserved
            => _reserved;

        public nint InterfaceHandle
            => _interfaceHandle;

        public uint NumberOfPipes
            => _numberOfPipes;

        public UsbdPipeInformation[] Pipes => _pipes;


        public UsbdInterfaceInformation(byte[] buf)
        {
            int j = 0;
            BinaryReader br = new BinaryReader(new MemoryStream(buf));

            _length = br.ReadUInt16();
            _interfaceNumber = br.ReadByte();
            _alternateSetting = br.ReadByte();
            _class = br.ReadByte();
            _subClass = br.ReadByte();
            _protocol = br.ReadByte();
            _reserved = br.ReadByte();
            // The handle is read as a 4-byte signed int and widened to nint, so on 64-bit only
            // those 32 bits are kept, sign-extended.
            _interfaceHandle = new IntPtr(br.ReadInt32());
            _numberOfPipes = br.ReadUInt32();
            // The pipe count read from the buffer sizes the array and Length is not consulted. A
            // buffer shorter than 16 + 18 × NumberOfPipes bytes (52 for two pipes) ends in
            // EndOfStreamException.
            _pipes = new UsbdPipeInformation[NumberOfPipes];
            for (j = 0; (uint)j < NumberOfPipes; j++)
            {
                Pipes[j] = new UsbdPipeInformation(br);
            }
        }
    }
}
