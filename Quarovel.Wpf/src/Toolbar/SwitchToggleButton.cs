using System.Windows;
using System.Windows.Controls.Primitives;
using Quarovel.Wpf.Controls;

namespace Quarovel.Wpf.Toolbar;

/// <summary>
/// A <see cref="ToggleButton"/> that displays a different child element when its <see cref="System.Windows.Controls.Primitives.ToggleButton.IsChecked"/> property changes.
/// </summary>
public class SwitchToggleButton : ToggleButton
{
    /// <summary>
    /// The property on which this <see cref="UIElement"/> is checked.
    /// </summary>
    public static readonly DependencyProperty CheckedContentProperty =
            DependencyProperty.Register(
                    nameof(CheckedContent),
                    typeof(object),
                    typeof(SwitchToggleButton),
                    new PropertyMetadata(OnContentChanged));

    /// <summary>
    /// The property on which this <see cref="UIElement"/> is unchecked.
    /// </summary>
    public static readonly DependencyProperty UncheckedContentProperty =
        DependencyProperty.Register(
                    nameof(UncheckedContent),
                    typeof(object),
                    typeof(SwitchToggleButton),
                    new PropertyMetadata(OnContentChanged));

    /// <summary>
    /// The same property as SlidingContentControl's; the button has no animation of its own.
    /// </summary>
    public static readonly DependencyProperty AnimationsEnabledProperty =
        SlidingContentControl.AnimationsEnabledProperty.AddOwner(typeof(SwitchToggleButton));

    /// <summary>
    /// The content follows <see cref="ToggleButton.IsChecked"/>; a change of either content takes effect at once.
    /// </summary>
    public SwitchToggleButton()
    {
        Checked += OnCheckedChanged;
        Unchecked += OnCheckedChanged;
        Indeterminate += OnCheckedChanged;
    }

    /// <summary>
    /// Gets or sets whether animations are enabled.
    /// </summary>
    public bool AnimationsEnabled
    {
        get => (bool)GetValue(AnimationsEnabledProperty);
        set => SetValue(AnimationsEnabledProperty, value);
    }


    /// <summary>
    /// Gets or sets the content of this control on <see cref="IsChecked"/> == true.
    /// </summary>
    public object CheckedContent
    {
        get => GetValue(CheckedContentProperty);
        set => SetValue(CheckedContentProperty, value);
    }

    /// <summary>
    /// Gets or sets the content of this control on <see cref="IsChecked"/> == false and when <see cref="IsChecked"/> == null.
    /// </summary>
    public object UncheckedContent
    {
        get => GetValue(UncheckedContentProperty);
        set => SetValue(UncheckedContentProperty, value);
    }

    /// <summary>
    /// Both handlers pick CheckedContent only when IsChecked is true; false and null (the
    /// indeterminate state) both show UncheckedContent.
    /// </summary>
    private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SwitchToggleButton toggleButton)
        {
            // This overwrites Content, so any Content set directly is replaced on the next change.
            toggleButton.Content = toggleButton.IsChecked ?? false ? toggleButton.CheckedContent : toggleButton.UncheckedContent;
        }
    }

    /// <summary>
    /// Routed-event form of the same swap, for use as a Checked or Unchecked handler; it only acts
    /// when the sender is the button itself.
    /// </summary>
    private void OnCheckedChanged(object sender, RoutedEventArgs e)
    {
        if (sender is SwitchToggleButton toggleButton)
        {
            toggleButton.Content = toggleButton.IsChecked ?? false ? toggleButton.CheckedContent : toggleButton.UncheckedContent;
        }
    }
}
