using System;

/// <summary>
/// Implementers raise Changed after their state changes; handlers get EventArgs only.
/// </summary>
internal interface IChangeable
{
    event EventHandler Changed;
}
