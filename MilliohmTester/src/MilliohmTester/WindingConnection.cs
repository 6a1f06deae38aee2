namespace MilliohmTester;

/// <summary>
/// How the three windings of a motor are connected.
/// </summary>
public enum WindingConnection
{
    Star,
    Delta,
    Yn
}
