using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// A <see cref="ContentControl"/> that slides new content in: the old content (as a snapshot) moves out in
/// <see cref="SlideDirection"/> while the new content follows it in.
/// </summary>
[TemplatePart(Name = "PART_Content", Type = typeof(ContentPresenter))]
[TemplatePart(Name = "PART_PreviousContent", Type = typeof(Image))]
public class SlidingContentControl : ContentControl
{
    /// <summary>
    /// Backing field for the SlideDirection property.
    /// </summary>
    public static readonly DependencyProperty SlideDirectionProperty =
            DependencyProperty.Register(nameof(SlideDirection), typeof(Direction?), typeof(SlidingContentControl));

    /// <summary>
    /// Backing field for the AnimationsEnabled property.
    /// </summary>
    public static readonly DependencyProperty AnimationsEnabledProperty =
            DependencyProperty.Register(nameof(AnimationsEnabled), typeof(bool), typeof(SlidingContentControl));

    /// <summary>
    /// Backing field for the IsContentHidden property.
    /// </summary>
    public static readonly DependencyProperty IsContentHiddenProperty =
            DependencyProperty.Register(nameof(IsContentHidden), typeof(bool), typeof(SlidingContentControl));

    /// <summary>
    /// Backing field for the TransitionSpeed property.
    /// </summary>
    public static readonly DependencyProperty TransitionSpeedProperty =
            DependencyProperty.Register(nameof(TransitionSpeed), typeof(double), typeof(SlidingContentControl), new FrameworkPropertyMetadata(300.0));

    /// <summary>
    /// The direction used for the next content change instead of <see cref="SlideDirection"/>, while <see cref="_overridesDirection"/> is set.
    /// </summary>
    private Direction? _nextDirection;
    private bool _overridesDirection;

    static SlidingContentControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingContentControl), new FrameworkPropertyMetadata(typeof(SlidingContentControl)));
    }

    /// <summary>
    /// Gets or sets the direction in which the content moves when it changes; null changes it in place.
    /// </summary>
    public Direction? SlideDirection { get => (Direction?)GetValue(SlideDirectionProperty); set => SetValue(SlideDirectionProperty, value); }

    /// <summary>
    /// Gets or sets whether content changes slide; when false every change is in place.
    /// </summary>
    public bool AnimationsEnabled { get => (bool)GetValue(AnimationsEnabledProperty); set => SetValue(AnimationsEnabledProperty, value); }

    /// <summary>
    /// Gets or sets whether the content is hidden (it keeps its space).
    /// </summary>
    public bool IsContentHidden { get => (bool)GetValue(IsContentHiddenProperty); set => SetValue(IsContentHiddenProperty, value); }

    /// <summary>
    /// Gets or sets the duration of a slide in milliseconds.
    /// </summary>
    public double TransitionSpeed { get => (double)GetValue(TransitionSpeedProperty); set => SetValue(TransitionSpeedProperty, value); }

    /// <summary>
    /// Replaces the content in place, without sliding.
    /// </summary>
    public void ReplaceContent(object content) => SetContent(content, null);

    /// <summary>
    /// Slides the content in, in <see cref="SlideDirection"/> or, when that is null, to the left.
    /// </summary>
    public void SlideIn(object content) => SetContent(content, SlideDirection ?? Direction.Left);

    /// <summary>
    /// Shows the element of the given type within the content: a tab is selected, another element is brought into view.
    /// </summary>
    public void Show(Type viewType)
    {
        var element = Find(Content as DependencyObject, viewType);

        if (element is TabItem tabItem)
        {
            tabItem.IsSelected = true;
        }
        else
        {
            (element as FrameworkElement)?.BringIntoView();
        }
    }

    /// <inheritdoc />
    protected override void OnContentChanged(object oldContent, object newContent)
    {
        base.OnContentChanged(oldContent, newContent);
        var direction = _overridesDirection ? _nextDirection : SlideDirection;

        if (!AnimationsEnabled || direction is null || GetTemplateChild("PART_Content") is not ContentPresenter current)
        {
            return;
        }

        // The presenter still shows the old content until the next layout pass, so it is captured
        // here and slides out as an image while the new content slides in behind it.
        if (GetTemplateChild("PART_PreviousContent") is Image previous && current.ActualWidth > 0 && current.ActualHeight > 0)
        {
            var dpi = VisualTreeHelper.GetDpi(current);
            var snapshot = new RenderTargetBitmap(
                (int)Math.Ceiling(current.ActualWidth * dpi.DpiScaleX),
                (int)Math.Ceiling(current.ActualHeight * dpi.DpiScaleY),
                dpi.PixelsPerInchX,
                dpi.PixelsPerInchY,
                PixelFormats.Pbgra32);
            snapshot.Render(current);
            previous.Source = snapshot;
            Slide(previous, 0.0, direction.Value, () => previous.Source = null);
        }

        Slide(current, -1.0, direction.Value, null);
    }

    private static DependencyObject? Find(DependencyObject? root, Type type)
    {
        if (root is null || type.IsInstanceOfType(root))
        {
            return root;
        }

        return LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>().Select(child => Find(child, type)).FirstOrDefault(found => found is not null);
    }

    private void SetContent(object content, Direction? direction)
    {
        _nextDirection = direction;
        _overridesDirection = true;

        try
        {
            Content = content;
        }
        finally
        {
            _overridesDirection = false;
        }
    }

    /// <summary>
    /// Moves the element by one control width (or height) in the direction, starting at <paramref name="start"/> widths.
    /// </summary>
    private void Slide(UIElement element, double start, Direction direction, Action? completed)
    {
        var x = direction == Direction.Left ? -ActualWidth : direction == Direction.Right ? ActualWidth : 0.0;
        var y = direction == Direction.Up ? -ActualHeight : direction == Direction.Down ? ActualHeight : 0.0;
        var duration = TimeSpan.FromMilliseconds(TransitionSpeed);
        var transform = new TranslateTransform();
        var animationX = new DoubleAnimation(start * x, (start + 1.0) * x, duration);
        var animationY = new DoubleAnimation(start * y, (start + 1.0) * y, duration);

        // A newer slide replaces the transform, so only the latest one may clear the snapshot.
        animationX.Completed += (sender, e) =>
        {
            if (element.RenderTransform == transform)
            {
                completed?.Invoke();
            }
        };
        element.RenderTransform = transform;
        transform.BeginAnimation(TranslateTransform.XProperty, animationX);
        transform.BeginAnimation(TranslateTransform.YProperty, animationY);
    }
}
