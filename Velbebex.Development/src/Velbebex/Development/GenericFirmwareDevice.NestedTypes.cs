/*
 * Holds the device's nested enums, an SPI bus and the event arguments for a command transaction.
 * DefaultSpiBus carries SPI traffic through the device's IO command path. The first transaction
 * configures the pins, then each caller buffer is wrapped in a read-write SPI command and sent
 * with IssueIoCommands. The bytes that come back overwrite the same buffer in place, so one buffer
 * serves as both output and input.
 */
using Velbebex.Development.Support.Spi;
using System;
using System.IO.I2C;
using System.IO.Pin;

namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice : IDisposable, IBusAccess
    {
        protected static readonly Version correctFirmwareVersion = new Version("4.0.0");

        public enum FifoOperation
        {
            Idle,
            Write,
            Read
        }

        public enum SpiSlaves
        {
            Flash,
            FPGA
        }

        /// <summary>
        /// Each member's value is the single opcode byte; there is no 0x03 member.
        /// </summary>
        protected enum GenericFirmwareCommands : byte
        {
            USB_GET_VERSION = 0x01,
            USB_IO_COMMAND_PACKET = 0x02,
            USB_CONFIGURE_FPGA = 0x04,
            USB_I2C_SPEED = 0x05,
            USB_SET_GET_SOF = 0x06
        }

        public class DefaultSpiBus : ISpiBus
        {
            private readonly GenericFirmwareDevice firmwareDevice;
            /// <summary>
            /// ConfigurePins sets this flag and nothing clears it, so pin setup runs at most once
            /// per bus instance.
            /// </summary>
            private bool initialized;

            public DefaultSpiBus(GenericFirmwareDevice device)
            {
                this.firmwareDevice = device;
            }

            /// <summary>
            /// Selects the Slave, which is yet to be initialized and disables all of its chip-selects except for the desired one.
            /// </summary>
            private void ConfigurePins()
            {
                // Only FX2 devices get pin direction changes; every other device type is marked
                // initialized without touching any pin.
                if (firmwareDevice.DeviceType == DeviceTypes.FX2)
                {
                    var io = (FX2_Io)firmwareDevice.ChipIo;
                    io.CL_0.Direction = PinDirection.Output;
                    io.CL_1.Direction = PinDirection.Input;
                    io.CL_2.Direction = PinDirection.Input;
                    io.CL_3.Direction = PinDirection.Input;
                }
                initialized = true;
            }

            public bool Transaction(byte[] data)
            {
                if (!initialized)
                    ConfigurePins();
                // Only data.Length bytes of the response are copied, so Array.Copy throws if the
                // response is shorter than the request.
                Array.Copy(firmwareDevice.IssueIoCommands(
                    new[]
                    {
                        new IO_COMMAND_READ_WRITE_SPI(data)
                    }),
                    data,
                    data.Length
                );
                // This path always returns true; any failure can only surface as an exception.
                return true;
            }

            public bool Transactions(byte[][] data)
            {
                IO_COMMAND_COLLECTION transaction = new IO_COMMAND_COLLECTION();

                if (!initialized)
                    ConfigurePins();

                for (int i = 0; i < data.Length; i++)
                    transaction.Add(new IO_COMMAND_READ_WRITE_SPI(data[i]));

                // All buffers go out in a single IssueIoCommands call, and the combined response
                // is then divided back among them.
                byte[] resultBytes = firmwareDevice.IssueIoCommands(transaction);
                int byteCount = 0;

                for (int i = 0; i < data.Length; i++)
                {
                    // Each buffer gets data[i].Length bytes, but the read offset then advances by
                    // whatever the collection reports as the length of command i.
                    Buffer.BlockCopy(resultBytes, byteCount, data[i], 0, data[i].Length);
                    byteCount += transaction.GetCommandLength(i);
                }
                return true;
            }
        }

        private enum FirmwareOption : byte
        {
            Option1 = 1,
            Option2 = 2,
            Option3 = 3,
            Option4 = 4,
            Option5 = 5,
            Option6 = 6,
            Option32 = 32
        }
    }

    public class IoCommandTransactionEventArgs : EventArgs
    {
        /// <summary>
        /// This is a public mutable field, so any event handler can replace the transaction it
        /// refers to.
        /// </summary>
        public IO_COMMAND_TRANSACTION Transaction;

        public IoCommandTransactionEventArgs(IO_COMMAND_TRANSACTION transaction)
        {
            this.Transaction = transaction;
        }
    }
}
