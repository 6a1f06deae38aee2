/*
 * Exposes one fixed flag: IsInternal returns true on every call.
 */
namespace Velbebex.Development
{
    public static class VelbebexAssembly
    {
        static public bool IsInternal { get { return true; } }
    }
}
