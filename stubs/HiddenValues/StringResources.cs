// Stand-in for a hidden table: Velbebex.Development (012) reads its hidden strings through
// StringResources.GetString(int) from a table that is not in the repo. This file decodes nothing:
// hidden string N comes back as the text "hidden string N".
internal static class StringResources
{
    internal static string GetString(int id) => "hidden string " + id;
}
