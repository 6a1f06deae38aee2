using System.Windows;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// The base of the application's dialogs.
/// </summary>
public class VelbebexWindow : Window
{
    /// <summary>
    /// Gets or sets the window that owns the dialog.
    /// </summary>
    public Window OwnerWindow
    {
        get => Owner;
        set => Owner = value;
    }
}
