namespace Velbebex.Development
{
    /// <summary>
    /// FX3 registers read by 32-bit address. The firmware-ID register is the firmware's own: the
    /// code gives no address for it, so 0 stands for it.
    /// </summary>
    public enum FX3_REGISTERS : uint
    {
        REG_FIRMWARE_ID = 0x00000000,
        /// <summary>The two words of the chip's die ID.</summary>
        ID1 = 0xE0055010,
        ID2 = 0xE0055014
    }
}
