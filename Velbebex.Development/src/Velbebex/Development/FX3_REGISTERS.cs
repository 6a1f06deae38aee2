namespace Velbebex.Development
{
    /// <summary>
    /// FX3 registers read by 32-bit address. The firmware-ID register is the firmware's own, read
    /// at address 0.
    /// </summary>
    public enum FX3_REGISTERS : uint
    {
        REG_FIRMWARE_ID = 0x00000000,
        /// <summary>The two words of the chip's die ID.</summary>
        ID1 = 0xE0055010,
        ID2 = 0xE0055014
    }
}
