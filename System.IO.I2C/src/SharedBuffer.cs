/// <summary>
/// Single static slot for a shared instance; null by default.
/// </summary>
internal sealed class SharedBuffer
{
    internal static SharedBuffer Current;
}
