/*
 * Reads bytes from an EEPROM over I2C. The frame is six bytes: the opcode, a payload length of 4,
 * the device address, the 16-bit offset low byte first, and the byte count. For example, offset
 * 0x0102 is sent as 02 01. The expected response equals the count, which is capped at 255.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_READ_EEPROM : IO_COMMAND_I2C
    {
        private readonly byte length;
        private readonly Int16 offset;

        public override int ResponseLength => length;

        public IO_COMMAND_READ_EEPROM(byte address, Int16 Offset, byte length)
        {
            deviceAddress = address;
            this.length = length;
            offset = Offset;
        }

        public override byte[] ToArray()
        {
            var retValue = new byte[6];
            retValue[0] = (byte)COMMAND.READ_EEPROM;
            retValue[1] = 4;  // Length = 4 bytes

            retValue[2] = deviceAddress;
            retValue[3] = (byte)(offset & 0xFF);
            retValue[4] = (byte)((offset >> 8) & 0xFF);
            retValue[5] = length;

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_READ_EEPROM: Address: {deviceAddress.ToString("X2")}";
        }
    }
}
