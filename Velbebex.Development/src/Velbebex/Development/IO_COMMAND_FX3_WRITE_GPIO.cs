/*
 * Encodes a GPIO number and a pin state into a four-byte packet under opcode 0x7B, with no
 * response expected.
 */
using System;
using System.IO.Pin;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_WRITE_GPIO : IO_COMMAND
    {
        readonly Byte GPIO;
        readonly PinState outVal;

        public override int ResponseLength => 0;

        public byte GPIO_No => GPIO;

        public PinState State => outVal;

        public IO_COMMAND_FX3_WRITE_GPIO(byte GPIO_No, PinState OutVal)
        {
            GPIO = GPIO_No;
            outVal = OutVal;
        }

        public override byte[] ToArray()
        {
            // Four bytes: opcode, payload length 2, GPIO number, output state as a byte.
            var data = new byte[4];
            data[0] = 0x7B;
            data[1] = 0x02;
            data[2] = GPIO;
            // The enum's numeric value is sent unchanged, keeping only its low eight bits.
            data[3] = (byte)outVal;

            return data;
        }
    }
}
