/*
 * Builds a three-byte frame with opcode 0x20, a count of 1 and the GPIO number, expecting no
 * response.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_UNUSE_GPIO : IO_COMMAND
    {
        readonly Byte GPIO;

        public override int ResponseLength => 0;

        public byte GPIO_No => GPIO;

        public IO_COMMAND_FX3_UNUSE_GPIO(byte GPIO_No)
        {
            GPIO = GPIO_No;
        }

        public override byte[] ToArray()
        {
            var data = new byte[3];
            data[0] = 0x20;
            // The count byte 0x01 covers the single GPIO byte after it.
            data[1] = 0x01;
            data[2] = GPIO;

            return data;
        }

        public override string ToString()
        {
            return String.Concat("IO_COMMAND_FX3_UNUSE_GPIO <GPIO: ",
                GPIO.ToString(), ">");
        }
    }
}
