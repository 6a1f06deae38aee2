using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_READ_GPIO : IO_COMMAND
    {
        readonly Byte GPIO;

        /// <summary>
        /// The pin level comes back as one byte.
        /// </summary>
        public override int ResponseLength => 1;

        public byte GPIO_No => GPIO;

        public IO_COMMAND_FX3_READ_GPIO(byte GPIO_No)
        {
            GPIO = GPIO_No;
        }

        public override byte[] ToArray()
        {
            // Three bytes: opcode, payload length 1, GPIO number.
            var data = new byte[3];
            data[0] = (byte)COMMAND.FX3_READ_GPIO;
            data[1] = 0x01;
            data[2] = GPIO;

            return data;
        }

        public override string ToString()
        {
            return String.Concat("IO_COMMAND_FX3_READ_GPIO <GPIO: ", GPIO.ToString(), ">");
        }
    }
}
