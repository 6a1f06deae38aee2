/*
 * Writes bytes to an EEPROM over I2C. The length byte counts the device address, the two offset
 * bytes and the data. For example, four data bytes give a length of 7 and a nine-byte frame. The
 * offset goes low byte first, and one response byte is expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_EEPROM : IO_COMMAND_I2C
    {
        protected byte[] data;
        private readonly Int16 address;

        public override int ResponseLength => 1;

        public byte[] Data { get => data; }

        public IO_COMMAND_WRITE_EEPROM(byte deviceAddress, Int16 Address, params byte[] data)
        {
            this.deviceAddress = deviceAddress;
            this.address = Address;
            this.data = data;
        }

        public override byte[] ToArray()
        {
            var byteList = new List<byte>();
            byteList.Add((byte)COMMAND.WRITE_EEPROM);

            // The cast wraps if there are more than 252 data bytes.
            byteList.Add((byte)(data.Length + 3));
            byteList.Add(deviceAddress);

            byteList.Add((byte)(address & 0xFF));
            byteList.Add((byte)((address >> 8) & 0xFF));

            byteList.AddRange(data);

            return byteList.ToArray();
        }

        public override string ToString()
        {
            return $"IO_COMMAND_WRITE_EEPROM: Address: {deviceAddress.ToString("X2")}";
        }
    }
}
