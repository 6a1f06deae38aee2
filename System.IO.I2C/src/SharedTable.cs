/// <summary>
/// One process-wide instance slot, null until a caller sets it.
/// </summary>
internal sealed class SharedTable
{
    internal static SharedTable Current;
}
