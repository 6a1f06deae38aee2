/// <summary>
/// Holds one shared instance; stays null until something assigns it.
/// </summary>
internal sealed class SharedState
{
    internal static SharedState Current;
}
