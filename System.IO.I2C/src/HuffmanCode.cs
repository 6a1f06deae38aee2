/// <summary>
/// Length comes from decoded code lengths before DeflateTables.AssignCodes runs on the array.
/// </summary>
internal struct HuffmanCode
{
    public int Symbol;
    public int Length;
}
