using System;
using System.Windows;
using System.Windows.Media;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// A horizontal line of a <see cref="RelativeBarChart"/>, placed at a share of the chart's height above its baseline.
/// </summary>
public class RelativeAxisLine : FrameworkContentElement
{
    /// <summary>
    /// Backing field for the RelativePosition property.
    /// </summary>
    public static readonly DependencyProperty RelativePositionProperty =
            DependencyProperty.Register(
                    nameof(RelativePosition),
                    typeof(double),
                    typeof(RelativeAxisLine),
                    new FrameworkPropertyMetadata(
                            default(double),
                            OnRelativePositionChanged));

    /// <summary>
    /// Backing field for the Stroke property.
    /// </summary>
    public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(RelativeAxisLine));

    /// <summary>
    /// Backing field for the StrokeThickness property.
    /// </summary>
    public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(RelativeAxisLine), new FrameworkPropertyMetadata(1.0));

    /// <summary>
    /// Backing field for the StrokeDashArray property.
    /// </summary>
    public static readonly DependencyProperty StrokeDashArrayProperty =
            DependencyProperty.Register(nameof(StrokeDashArray), typeof(DoubleCollection), typeof(RelativeAxisLine));

    /// <summary>
    /// Occurs when the <see cref="RelativePosition"/> is changed.
    /// </summary>
    public event RoutedEventHandler? RelativePositionChanged;

    /// <summary>
    /// Gets a <see cref="Guid"/> owning an unique ID to this <see cref="RelativeAxisLine"/>.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// Gets or sets the position of the line: 0 on the baseline, 1 at the top of the chart.
    /// </summary>
    public double RelativePosition { get => (double)GetValue(RelativePositionProperty); set => SetValue(RelativePositionProperty, value); }

    /// <summary>
    /// Gets or sets the <see cref="Brush"/> of the line.
    /// </summary>
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

    /// <summary>
    /// Gets or sets the width of the line.
    /// </summary>
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }

    /// <summary>
    /// Gets or sets the dash pattern of the line.
    /// </summary>
    public DoubleCollection StrokeDashArray { get => (DoubleCollection)GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }

    private static void OnRelativePositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RelativeAxisLine axisLine)
        {
            axisLine.RelativePositionChanged?.Invoke(axisLine, new RoutedEventArgs());
        }
    }
}
