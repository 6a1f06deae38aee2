namespace Velbebex.IO
{
    /// <summary>The Win32 error codes the USB layer tests for.</summary>
    internal static class VelbebexWin32ErrorCodes
    {
        public const int ERROR_INVALID_DATA = 13;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
        public const int ERROR_NO_MORE_ITEMS = 259;
    }
}
