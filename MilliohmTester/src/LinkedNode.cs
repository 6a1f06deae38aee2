/// <summary>
/// Represents a node in a doubly linked list.
/// </summary>
internal sealed class LinkedNode
{
    /// <summary>
    /// Whether the node is active.
    /// </summary>
    internal bool IsActive;

    /// <summary>
    /// The priority of the node.
    /// </summary>
    internal ushort Priority;

    /// <summary>
    /// The previous node.
    /// </summary>
    internal LinkedNode Previous;

    /// <summary>
    /// The next node.
    /// </summary>
    internal LinkedNode Next;

    /// <summary>
    /// Fields keep their defaults: inactive, priority 0, and both links null until a caller sets
    /// them.
    /// </summary>
    public LinkedNode()
    {
    }

    /// <summary>
    /// Maps a state code to its result value; unknown codes map to -1.
    /// </summary>
    internal static int MapState(int state)
    {
        // Every int input returns a value; nothing here throws.
        switch (state)
        {
            case 29:
                return -51;
            case 30:
                return -49;
            // Code 31 returns -1, the same value as unknown codes, so a caller cannot tell the two
            // apart from the result alone.
            case 31:
                return -1;
            case 34:
                return -58;
            case 37:
                return -3;
            case 39:
                return -64;
            case 44:
                return -32;
            case 45:
                return -13;
            case 46:
                return -59;
            case 50:
                return -2;
            case 51:
                return -22;
            case 52:
                return -29;
            case 54:
                return -8;
            default:
                return -1;
        }
    }
}
