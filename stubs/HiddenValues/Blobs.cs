// Stand-in for a hidden table: Velbebex.IO (013) reads its hidden numbers through
// Blobs.GetInt(int) and Blobs.GetDouble(int) from a table that is not in the repo. This file
// decodes nothing: hidden constant N throws NotSupportedException("hidden constant N").
internal static class Blobs
{
    internal static int GetInt(int id) => throw new System.NotSupportedException("hidden constant " + id);

    internal static double GetDouble(int id) => throw new System.NotSupportedException("hidden constant " + id);
}
