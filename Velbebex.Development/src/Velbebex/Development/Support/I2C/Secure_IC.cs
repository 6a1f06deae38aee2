using System;
using System.IO.I2C;

namespace Velbebex.Development.Support.I2C
{
    /// <summary>
    /// The EFM8 check chip on the I2C bus, created by the bus from its descriptor. Every operation
    /// writes a command byte (and its arguments) to the chip, and those that answer are then read:
    /// the chip's firmware defines the codes below.
    /// </summary>
    public class Secure_IC : Device
    {
        const byte CMD_CLEAR = 0x00, CMD_READ_PAGE = 0x01, CMD_START = 0x02, CMD_ENTER_BOOTLOADER = 0x03,
            CMD_EXIT_BOOTLOADER = 0x04, CMD_MESSAGE = 0x05, CMD_READ_INPUT = 0x06, CMD_SERVE_FLAGS = 0x07,
            CMD_MASK_FLAGS = 0x08, CMD_RESET_REQUEST = 0x09, CMD_SHUTDOWN_STATES = 0x0A;
        internal const byte CMD_POWER_12V = 0x0B;

        /// <summary>
        /// What the chip offers; the bus passes it to the constructor from the descriptor. Nothing
        /// reads it back.
        /// </summary>
        public struct feature_set
        {
            public feature_set(bool inputBuffer, bool outputBuffer, bool flagSources, bool encryption, byte code)
            {
            }
        }

        /// <summary>One encrypted block, written to the chip as it is while in the boot loader.</summary>
        public struct Encrypted_Code_Message
        {
            public byte[] Data;
        }

        /// <summary>
        /// Page 0 as last read: bytes 0-2 the firmware version, bit 0 of byte 3 set in the boot
        /// loader, byte 7 the chip ID.
        /// </summary>
        byte[] information = new byte[8];

        public Secure_IC(byte address, feature_set features) : base(address)
        {
        }

        /// <summary>The chip at the address, as the bus created it after a scan; null if none answered.</summary>
        public static Device DetectDevice(Bus bus, byte address)
        {
            Device device = bus.Devices[address];
            (device as Secure_IC)?.GetFlag(0, 0);
            return device;
        }

        public bool IsInBootloader => (information[3] & 0x01) != 0;

        public Version FirmwareVersion => new Version(information[0], information[1], information[2]);

        public byte[] GetFirmwareInformation() => information;

        /// <summary>Reads the 8-byte status page; page 0 refreshes the firmware information.</summary>
        public byte GetFlag(int page, int index)
        {
            byte[] data = Query(8, CMD_READ_PAGE, (byte)page);
            if (page == 0)
                information = data;
            return data[index];
        }

        public override bool Update()
        {
            GetFlag(0, 0);
            return true;
        }

        /// <summary>Starts the chip's application (or leaves it idle in the boot loader).</summary>
        public void Initialize() => Write(CMD_START);

        public void EnterBootloader()
        {
            Write(CMD_ENTER_BOOTLOADER);
            GetFlag(0, 0);
        }

        public void ExitBootloader()
        {
            Write(CMD_EXIT_BOOTLOADER);
            GetFlag(0, 0);
        }

        public void Set_Encrypted_Message(Encrypted_Code_Message[] messages)
        {
            foreach (Encrypted_Code_Message message in messages)
            {
                byte[] data = new byte[message.Data.Length + 1];
                data[0] = CMD_MESSAGE;
                message.Data.CopyTo(data, 1);
                Write(data);
            }
        }

        /// <summary>Three words, low byte first: the temperature count, the PWM output, the flags (bit 0: new measurement).</summary>
        public ushort[] ReadInputBuffer()
        {
            byte[] data = Query(6, CMD_READ_INPUT);
            return new[] { BitConverter.ToUInt16(data, 0), BitConverter.ToUInt16(data, 2), BitConverter.ToUInt16(data, 4) };
        }

        public void ServeAllFlagSources() => Write(CMD_SERVE_FLAGS);

        public void MaskInvalidFlagSources() => Write(CMD_MASK_FLAGS);

        /// <summary>Whether the chip was reset since it was last asked.</summary>
        public bool ProcessResetRequest() => Query(1, CMD_RESET_REQUEST)[0] != 0;

        /// <summary>One flag per ADC channel that shut the target down.</summary>
        public bool[] ADC_Shutdown_States
        {
            get
            {
                byte states = Query(1, CMD_SHUTDOWN_STATES)[0];
                bool[] result = new bool[8];
                for (int i = 0; i < result.Length; i++)
                    result[i] = (states & (1 << i)) != 0;
                return result;
            }
        }

        public void ClearCommand() => Write(CMD_CLEAR);

        byte[] Query(int count, params byte[] command)
        {
            Write(command);
            Read(count, out byte[] data);
            return data;
        }
    }
}
