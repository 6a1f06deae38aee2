using System.IO.I2C;

namespace Velbebex.Development.Support.I2C
{
    /// <summary>
    /// The target's 12 V supply, switched by the EFM8 chip at the boot loader's address.
    /// </summary>
    public static class BootLoaderControl
    {
        const byte Address = 0x29;

        public static void SetPower_12V(Bus bus, bool on)
        {
            bus.Write(Address, new byte[] { Secure_IC.CMD_POWER_12V, (byte)(on ? 1 : 0) }, 0, 2);
        }
    }
}
