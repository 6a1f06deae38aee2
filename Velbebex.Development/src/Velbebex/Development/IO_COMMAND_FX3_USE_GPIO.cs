/*
 * Encodes a GPIO number and a simple-mode flag into a four-byte packet under opcode 0x79, and
 * expects no response bytes. The constructors only store values; ToArray builds a new array on
 * each call.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_USE_GPIO : IO_COMMAND
    {
        readonly Byte number;
        readonly Boolean isSimple;

        public override int ResponseLength => 0;

        public byte GPIO_No => number;

        /// <summary>
        /// A single argument selects the simple mode.
        /// </summary>
        public IO_COMMAND_FX3_USE_GPIO(byte GPIO_No) : this(GPIO_No, true)
        { }

        public IO_COMMAND_FX3_USE_GPIO(byte GPIO_No, Boolean isSimple)
        {
            number = GPIO_No;
            this.isSimple = isSimple;
        }

        public override byte[] ToArray()
        {
            // Four bytes: opcode, payload length 2, GPIO number, and 1 for simple or 0 otherwise.
            var data = new byte[4];
            data[0] = 0x79;
            data[1] = 0x02;
            data[2] = number;
            // True becomes 1 and false 0, so the single-argument constructor always sends 1 here.
            data[3] = (isSimple ? (byte)0x01 : (byte)0x00);

            return data;
        }

        public override string ToString()
        {
            // Prints the GPIO number in decimal, unlike the hex fields of the FIFO and register
            // commands.
            return String.Concat("IO_COMMAND_FX3_USE_GPIO <GPIO: ",
                number.ToString(), ", SIMPLE: ", isSimple.ToString(), ">");
        }
    }
}
