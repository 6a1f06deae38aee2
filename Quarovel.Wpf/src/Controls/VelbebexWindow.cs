using System.Windows;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// The base of the application's dialogs.
/// </summary>
public class VelbebexWindow : Window
{
}
