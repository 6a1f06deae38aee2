// Stand-in for a hidden table: Velbebex.Development (012) turns hidden texts into plain ones
// through string.Decode() with a table that is not in the repo. This file decodes nothing: a
// hidden text comes back as the text "hidden string " followed by the hidden text.
internal static class StringDecoder
{
    internal static string Decode(this string hidden) => "hidden string " + hidden;
}
