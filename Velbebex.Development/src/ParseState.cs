/// <summary>
/// Carries a parse's header, range bounds, depth, flags, target and index together.
/// </summary>
internal class ParseState {
    public MetadataHeader Header;
    public int Start;
    public int End;
    public int Depth;
    public int Flags;
    public TypeSpec Target;
    public int Index;
}
