/// <summary>
/// Single static instance slot; starts null.
/// </summary>
internal sealed class ExpanderPinAccess
{
    internal static ExpanderPinAccess Current;
}
