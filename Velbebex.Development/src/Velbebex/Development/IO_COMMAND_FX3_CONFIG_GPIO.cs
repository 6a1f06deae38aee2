/*
 * Holds a full GPIO pin setup and packs it into an eight-byte frame with opcode 0x1D. Three
 * shorter constructors fill in defaults for a plain direction, an input with a chosen pull, or an
 * output, and all chain to the full constructor, so every field is set in one place. The enum
 * values are cast straight to bytes, so their numeric values are what the device receives.
 */
using System;
using System.IO.Pin;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_CONFIG_GPIO : IO_COMMAND
    {
        readonly Byte number;
        readonly PinState state;
        readonly PinImpedance impLoState;
        readonly PinImpedance impHiState;
        readonly PinPull pull;
        readonly PinDirection direction;

        public override int ResponseLength => 0;

        public byte GPIO_No => number;
        public PinState InitState => state;
        public PinImpedance ImpLoState => impLoState;
        public PinImpedance ImpHiState => impHiState;
        public PinPull Pull => pull;
        public PinDirection Direction => direction;

        

        /// <summary>
        /// The arguments come in the order DriveHi then DriveLo, while ToArray writes the low-drive
        /// value before the high-drive one.
        /// </summary>
        public IO_COMMAND_FX3_CONFIG_GPIO(byte GPIO_No, PinDirection Direction, PinState Init_OutVal,
            PinImpedance DriveHi, PinImpedance DriveLo, PinPull Pull)
        {
            this.number = GPIO_No;            
            this.impLoState = DriveLo;
            this.impHiState = DriveHi;
            this.state = Init_OutVal;
            this.direction = Direction;
            this.pull = Pull;
        }

        /// <summary>
        /// Defaults to initial value Low, both drive impedances Enable and pull Up.
        /// </summary>
        public IO_COMMAND_FX3_CONFIG_GPIO(byte GPIO_No, PinDirection Direction) :
            this(GPIO_No,Direction, PinState.Low, PinImpedance.Enable, PinImpedance.Enable, PinPull.Up)
        {
        }

        /// <summary>
        /// Forces direction Input with initial state High and both impedances Disable, keeping only
        /// the caller's pull.
        /// </summary>
        public IO_COMMAND_FX3_CONFIG_GPIO(byte GPIO_No, PinPull Pull) : 
            this(GPIO_No, PinDirection.Input, PinState.High, PinImpedance.Disable, PinImpedance.Disable, Pull)
        {
            if (this.direction != PinDirection.Input)
            {
                throw new ArgumentOutOfRangeException("Mode of the pin MUST be input for being able to enable the pull");
            }
        }

        /// <summary>
        /// Forces direction Output and pull Up, keeping the caller's initial value and drive
        /// settings.
        /// </summary>
        public IO_COMMAND_FX3_CONFIG_GPIO(byte GPIO_No, PinState Init_OutVal, PinImpedance OutputHi, PinImpedance OutputLo) :
           this(GPIO_No, PinDirection.Output, Init_OutVal, OutputHi, OutputLo, PinPull.Up)
        {
        }

        public override byte[] ToArray()
        {
            var data = new byte[8];
            data[0] = 0x1D;
            data[1] = 0x05;
            data[2] = number;
            data[3] = (byte)impLoState;
            data[4] = (byte)impHiState;
            data[5] = (byte)state;
            data[6] = (byte)direction;
            data[7] = (byte)pull;

            return data;
        }
    }
}
