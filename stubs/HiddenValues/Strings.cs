// Stand-in for a hidden table: Velbebex.IO (013) reads its hidden strings through
// Strings.GetText(int) from a table that is not in the repo. This file decodes nothing: hidden
// string N comes back as the text "hidden string N".
internal static class Strings
{
    internal static string GetText(int id) => "hidden string " + id;
}
