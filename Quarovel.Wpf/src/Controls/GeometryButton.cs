using System.Windows.Controls;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// The <see cref="Button"/> of the plug-ins' toolbars (the callers set its content and command only).
/// </summary>
public class GeometryButton : Button
{
}
