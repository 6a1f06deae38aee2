/// <summary>
/// Holds text, byte data and flags; HasCode is true whenever Code is nonzero.
/// </summary>
internal class BlobEntry {
    public string Text { get; set; }

    public byte[] Data { get; set; }

    public bool IsEnabled { get; set; }

    public bool HasCode {
        get {
            return Code != 0;
        }
    }

    public string SecondaryText { get; set; }

    public byte Code { get; set; }
}
