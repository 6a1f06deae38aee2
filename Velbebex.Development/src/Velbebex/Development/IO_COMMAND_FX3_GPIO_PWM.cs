/*
 * Holds a GPIO number, a frequency and a duty fraction for a PWM setting and exposes the first
 * two; ToArray throws NotSupportedException, so this class does not produce a frame itself.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_GPIO_PWM : IO_COMMAND
    {
        readonly Byte number;
        readonly UInt32 frequency;
        readonly Double duty;

        public override int ResponseLength => 0;

        public byte GPIO_No => number;
        public uint Frequency => frequency;

        /// <summary>
        /// Leaves duty at 0.
        /// </summary>
        public IO_COMMAND_FX3_GPIO_PWM(byte GPIO_No, uint Frequency)
        {
            number = GPIO_No;
            frequency = Frequency;
        }

        public IO_COMMAND_FX3_GPIO_PWM(byte GPIO_No, uint Frequency, Double Duty)
        {
            number = GPIO_No;
            frequency = Frequency;
            // Only an upper bound is checked: 0.5 is accepted, 0.6 throws, and negative values
            // pass.
            if (Duty > 0.5) throw new ArgumentOutOfRangeException("Duty", "Duty SHOULD be less than 50 percent (0.5)");
            duty = Duty;
        }

        /// <summary>
        /// The frequency and duty are not packed in this class.
        /// </summary>
        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return String.Format("IO_COMMAND_FX3_GPIO_PWM");
        }
    }
}
