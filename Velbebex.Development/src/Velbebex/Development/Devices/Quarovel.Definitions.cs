/*
 * Declares the nested types that the Quarovel device class uses across its partial files: a
 * contract for checksum algorithms and several small integer enums. Some enums give more than one
 * name to the same value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Velbebex.Development.Devices
{
    public sealed partial class Quarovel : GenericFirmwareDevice, IQuarovel, IDisposable
    {
        public interface ICheckSumAlgorithm
        {
            public int Length { get; }

            /// <summary>
            /// Takes several buffers as separate arguments, so one checksum can cover data split
            /// across arrays.
            /// </summary>
            byte[] CalculateCheckSum(params byte[][] data);

            bool VerifyCheckSum(byte[] checksum, params byte[][] data);
        }

        /// <summary>
        /// Backed by byte, so each variant fits in a single byte.
        /// </summary>
        public enum UnitVariants : byte
        { UV_NONE = 0, UV_QUAROVEL = 1 };

        /// <summary>
        /// Values are not single bits: Step17 | Step34 gives 51, which reads back as Step51.
        /// </summary>
        private enum ConfigFlags2
        {
            Step0 = 0,
            Step17 = 17,
            Step34 = 34,
            Step51 = 51,
            Step1365 = 1365,
            Step1621 = 1621,
            Step5 = 5,
            Step3 = 3,
        }

        private enum StatusCode
        {
            Code2 = 2,
            Code6 = 6,
            Code9 = 9,
            Code14 = 14,
            Code19 = 19,
            Code24 = 24,
            Code12 = 12,
            Code17 = 17,
            Code22 = 22,
            Code27 = 27,
        }

        /// <summary>
        /// None and Zero share 0, and Four and In share 4, so turning such a value into text may
        /// give either name.
        /// </summary>
        private enum TransferDirection
        {
            Four = 4,
            None = 0,
            Zero = 0,
            Out = 1,
            In = 4,
        }

        private enum PowerState
        {
            On = 1,
            Standby = 3,
        }

        /// <summary>
        /// Lacks the Flags attribute, so a combined value such as Bit0 | Bit1 prints as 3 rather
        /// than as member names.
        /// </summary>
        private enum ControlFlags
        {
            Bit7 = 128,
            Bit6 = 64,
            Bit1 = 2,
            Bit0 = 1,
            Bit4 = 16,
            Bit3 = 8,
            None = 0,
        }

        private enum StatusFlags
        {
            Bit7 = 128,
            Bit6 = 64,
            Bit5 = 32,
            Bit4 = 16,
            Bit3 = 8,
            Bit2 = 4,
            Bit1 = 2,
            Bit0 = 1,
            Alt7 = 128,
            Alt6 = 64,
            Alt5 = 32,
            Alt4 = 16,
            Alt2 = 4,
            Alt1 = 2,
            Alt0 = 1,
            Alt4Low = 16,
            Alt3 = 8,
            None = 0,
        }
    }
}
