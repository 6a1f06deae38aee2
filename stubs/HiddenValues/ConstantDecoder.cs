// Stand-in for a hidden table: Velbebex.Development (012) reads its hidden numbers through
// ConstantDecoder.byd(int) and ConstantDecoder.eib(int) from a table that is not in the repo. This
// file decodes nothing: hidden constant N throws NotSupportedException("hidden constant N").
internal static class ConstantDecoder
{
    internal static int byd(int id) => throw new System.NotSupportedException("hidden constant " + id);

    internal static double eib(int id) => throw new System.NotSupportedException("hidden constant " + id);
}
