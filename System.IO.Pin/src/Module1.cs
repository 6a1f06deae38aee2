/// <summary>
/// Holds a private static ConfigureTrace method whose body does nothing.
/// </summary>
internal class Module1
{
    private static void ConfigureTrace()
    {
    }
}
