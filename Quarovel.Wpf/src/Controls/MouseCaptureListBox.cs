using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// A <see cref="ListBox"/> that records the index of the item last pressed with the mouse.
/// </summary>
public class MouseCaptureListBox : ListBox
{
    /// <summary>
    /// Gets the index of the item last pressed with the mouse, or -1 when the press was on no item (or none happened).
    /// </summary>
    public int MouseCaptureIndex { get; private set; } = -1;

    /// <inheritdoc />
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);
        MouseCaptureIndex = ContainerFromElement((DependencyObject)e.OriginalSource) is { } container
            ? ItemContainerGenerator.IndexFromContainer(container)
            : -1;
    }
}
