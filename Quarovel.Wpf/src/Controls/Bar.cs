using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// A column of a <see cref="RelativeBarChart"/>.
/// </summary>
[DefaultProperty("Value")]
[ContentProperty("Value")]
[TypeConverter(typeof(DoubleConverter))]
public class Bar : FrameworkContentElement
{
    #region DP

    /// <summary>
    /// Backing field for the Background property.
    /// </summary>
    public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register(
                    nameof(Background),
                    typeof(Brush),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(Brush),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the Foreground property.
    /// </summary>
    public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(
                    nameof(Foreground),
                    typeof(Brush),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(Brush),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the BorderBrush property.
    /// </summary>
    public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register(
                    nameof(BorderBrush),
                    typeof(Brush),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(Brush),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the BorderThickness property.
    /// </summary>
    public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register(
                    nameof(BorderThickness),
                    typeof(double),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(double),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the CornerRadius property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                    nameof(CornerRadius),
                    typeof(CornerRadius),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(CornerRadius),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the Label property.
    /// </summary>
    public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                    nameof(Label),
                    typeof(string),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(string),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the LabelOffset property.
    /// </summary>
    public static readonly DependencyProperty LabelOffsetProperty =
            DependencyProperty.Register(
                    nameof(LabelOffset),
                    typeof(double),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(double),
                            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Backing field for the Value property.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                    nameof(Value),
                    typeof(double),
                    typeof(Bar),
                    new FrameworkPropertyMetadata(
                            default(double),
                            FrameworkPropertyMetadataOptions.AffectsRender,
                            OnValueChanged));

    #endregion


    #region Events

    /// <summary>
    /// Occurs when the <see cref="Value"/> is changed.
    /// </summary>
    public event RoutedEventHandler? ValueChanged;

    #endregion

    #region Public

    /// <summary>
    /// Gets a <see cref="Guid"/> owning an unique ID to this <see cref="Bar"/>.
    /// </summary>
    public Guid Id { get { return _id; } }

    /// <summary>
    /// Gets or sets the background <see cref="Brush"/> of this <see cref="Bar"/>.
    /// </summary>
    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }

    /// <summary>
    /// Gets or sets the foreground <see cref="Brush"/> of this <see cref="Bar"/>.
    /// </summary>
    public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }

    /// <summary>
    /// Gets or sets the <see cref="Brush"/> used to paint the border of this <see cref="Bar"/>.
    /// </summary>
    public Brush BorderBrush { get => (Brush)GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }

    /// <summary>
    /// Gets or sets the <see cref="double"/> indicating the width of the border of this <see cref="Bar"/>.
    /// </summary>
    public double BorderThickness { get => (double)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }

    /// <summary>
    /// Gets or sets the <see cref="CornerRadius"/> used to paint the corners of this <see cref="Bar"/>.
    /// </summary>
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    /// <summary>
    /// Gets or sets the <see cref="string"/> displayed as a label of this <see cref="Bar"/>.
    /// </summary>
    public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

    /// <summary>
    /// Gets or sets the <see cref="double"/> indicating how far below the chart's baseline the label of this <see cref="Bar"/> is placed.
    /// </summary>
    public double LabelOffset { get => (double)GetValue(LabelOffsetProperty); set => SetValue(LabelOffsetProperty, value); }

    /// <summary>
    /// Gets or sets the value of this <see cref="Bar"/>.
    /// </summary>
    [Bindable(BindableSupport.Yes, BindingDirection.OneWay)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    #endregion


    /// <summary>
    /// Handler for the Value property.
    /// </summary>
    /// <param name="d">Object on which <see cref="ValueProperty"/> was called.</param>
    /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> object that contains the data related to the event.</param>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // ValueChanged is raised directly on subscribers, not routed through the element tree, so
        // only handlers attached with += receive it.
        if (d is Bar bar && bar.ValueChanged != null)
        {
            // The RoutedEventArgs carries no routed event and neither the old nor the new value;
            // handlers must read Value.
            bar.ValueChanged(bar, new RoutedEventArgs());
        }
    }


    /// <summary>
    /// <see cref="Guid"/> unique to every instance of <see cref="Bar"/>.
    /// </summary>
    private readonly Guid _id = Guid.NewGuid();
}
