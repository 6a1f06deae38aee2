/// <summary>
/// Public rather than internal, so any caller may replace it.
/// </summary>
internal sealed class SharedOptions
{
    public static SharedOptions Current;
}
