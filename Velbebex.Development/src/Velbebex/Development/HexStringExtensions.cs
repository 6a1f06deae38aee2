namespace Velbebex.Development
{
    /// <summary>
    /// Hex text of the addresses the commands print.
    /// </summary>
    internal static class HexStringExtensions
    {
        public static string ToHexString(this byte value) => value.ToString("X2");

        public static string ToHexString(this ushort value) => value.ToString("X4");
    }
}
