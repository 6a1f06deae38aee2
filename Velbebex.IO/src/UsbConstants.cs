/// <summary>
/// Collects numeric constants named after their values, plus a uint-backed status enumeration.
/// Declaration order is not numeric order, and several names share a value, so a constant's
/// position tells nothing about its value.
/// </summary>
internal class UsbConstants
{
    /// <summary>
    /// The first three constants are int and the rest up to UsbCode1024 are ushort. C# promotes
    /// ushort operands to int in arithmetic, so mixing them yields int.
    /// </summary>
    public const int UsbCodeZeroA = 0;
    public const int UsbCodeZeroB = 0;
    public const int UsbCode64 = 0x40;
    public const ushort UsbCode0 = 0;
    public const ushort UsbCode1 = 1;
    public const ushort UsbCode2 = 2;
    public const ushort UsbCode3 = 3;
    public const ushort UsbCode4 = 4;
    public const ushort UsbCode5 = 5;
    public const ushort UsbCode6 = 6;
    public const ushort UsbCode7 = 7;
    public const ushort UsbCode8 = 8;
    public const ushort UsbCode9 = 9;
    public const ushort UsbCode10 = 10;
    public const ushort UsbCode30 = 30;
    public const ushort UsbCode11 = 11;
    public const ushort UsbCode36 = 36;
    public const ushort UsbCode40 = 40;
    public const ushort UsbCode12 = 12;
    public const ushort UsbCode37 = 37;
    public const ushort UsbCode41 = 41;
    public const ushort UsbCode13 = 13;
    public const ushort UsbCode14 = 14;
    public const ushort UsbCode15 = 15;
    public const ushort UsbCode35 = 35;
    public const ushort UsbCode16 = 16;
    public const ushort UsbCode17 = 17;
    public const ushort UsbCode18 = 18;
    public const ushort UsbCode34 = 34;
    public const ushort UsbCode19 = 19;
    public const ushort UsbCode20 = 20;
    public const ushort UsbCode21 = 21;
    public const ushort UsbCode33 = 33;
    public const ushort UsbCode22 = 22;
    public const ushort UsbCode23 = 23;
    public const ushort UsbCode24 = 24;
    public const ushort UsbCode25 = 25;
    public const ushort UsbCode32 = 32;
    public const ushort UsbCode26 = 26;
    public const ushort UsbCode27 = 27;
    public const ushort UsbCode28 = 28;
    public const ushort UsbCode31 = 31;
    public const ushort UsbCode29 = 29;
    public const ushort UsbCode38 = 38;
    public const ushort UsbCode39 = 39;
    /// <summary>
    /// UsbCode41B equals UsbCode41, just as UsbCodeZeroA equals UsbCodeZeroB. Using both names of a
    /// pair as case labels in one switch is a compile-time duplicate.
    /// </summary>
    public const ushort UsbCode41B = 41;
    public const ushort UsbCode1024 = 1024;
    /// <summary>
    /// Equals uint.MaxValue, with all 32 bits set.
    /// </summary>
    public const uint UsbCodeMax = 0xFFFFFFFF;
    public const uint UsbCodeOne = 1;

    /// <summary>
    /// The enum is backed by uint so that values from 0x80000000 upward fit. Member numbering
    /// follows declaration order, not value: for example, StatusCode03 is 0x80000000 while
    /// StatusCode02 is 0xC0000000.
    /// </summary>
    public enum UsbdStatus : uint
    {
        StatusCode00 = 0,
        StatusCode01 = 0x40000000,
        StatusCode02 = 0xC0000000,
        StatusCode03 = 0x80000000,
        StatusCode04 = 0xC0000001,
        StatusCode05 = 0xC0000002,
        StatusCode06 = 0xC0000003,
        StatusCode07 = 0xC0000004,
        StatusCode08 = 0xC0000005,
        StatusCode09 = 0xC0000006,
        StatusCode10 = 0xC0000007,
        StatusCode11 = 0xC0000008,
        StatusCode12 = 0xC0000009,
        StatusCode13 = 0xC000000A,
        StatusCode14 = 0xC000000B,
        StatusCode15 = 0xC000000C,
        /// <summary>
        /// 0xC000000E has no member, so casting it to UsbdStatus gives an unnamed value and
        /// ToString prints the number.
        /// </summary>
        StatusCode16 = 0xC000000D,
        StatusCode17 = 0xC000000F,
        StatusCode18 = 0xC0000010,
        StatusCode19 = 0xC0000030,
        /// <summary>
        /// The 0x80000100–0x80000900 and 0xC0000A00–0xC0000D00 runs step by 0x100.
        /// </summary>
        StatusCode20 = 0x80000100,
        StatusCode21 = 0x80000200,
        StatusCode22 = 0x80000300,
        StatusCode23 = 0x80000400,
        StatusCode24 = 0x80000500,
        StatusCode25 = 0x80000600,
        StatusCode26 = 0x80000700,
        StatusCode27 = 0x80000800,
        StatusCode28 = 0x80000900,
        StatusCode29 = 0xC0000A00,
        StatusCode30 = 0xC0000B00,
        StatusCode31 = 0xC0000C00,
        StatusCode32 = 0xC0000D00,
        StatusCode33 = 0x00010000u,
        StatusCode34 = 0x00020000u
    }
}
