/*
 * Draws a bar chart on the template's Canvas named "LayoutRoot". Each bar's height is its value's
 * share of the sum of all values, optionally reshaped by Scale, and horizontal axis lines sit at a
 * relative height above a baseline. Each Bar gets a Border and a TextBlock, and each
 * RelativeAxisLine gets a Line, kept in dictionaries keyed by the item's Id and styled through
 * bindings to the item. OnApplyTemplate wires both collections and builds all visuals; later
 * collection changes add, swap or remove visuals one by one, while Move and Reset rebuild them.
 * Render sets heights and label tops, LayoutColumns sets widths and left edges, and RenderAxisLine
 * sets line ends; they do nothing until the template supplies the canvas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace Quarovel.Wpf.Controls;

[TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
[DefaultEvent("OnBarsChanged")]
[DefaultProperty("Bars")]
[ContentProperty("Bars")]
public partial class RelativeBarChart : Control
{
    #region Dependency Properties

    /// <summary>
    /// These fields are read from private holder classes at the end of the class, where each
    /// DependencyProperty.Register call and its change callback live.
    /// </summary>
    public static readonly DependencyProperty BaselineOffsetProperty =
        BaselineOffsetPropertyGenerator.BaselineOffsetProperty;

    public static readonly DependencyProperty BarsProperty = BarsPropertyGenerator.BarsProperty;

    public static readonly DependencyProperty AxisLinesProperty =
        AxisLinesPropertyGenerator.AxisLinesProperty;

    public static readonly DependencyProperty BarMarginProperty =
        BarMarginPropertyGenerator.BarMarginProperty;

    public static readonly DependencyProperty ScaleProperty =
        ScalePropertyGenerator.ScaleProperty;

    #endregion

    /// <summary>
    /// Bar visuals are keyed by Bar.Id; entries exist only once LayoutRoot is present, because
    /// OnBarAdded creates them only then.
    /// </summary>
    private readonly Dictionary<Guid, Border> _borders = new();
    private readonly Dictionary<Guid, TextBlock> _labels = new();
    /// <summary>
    /// Axis line visuals are keyed by RelativeAxisLine.Id and are filled by OnAxisLineAdded under
    /// the same condition.
    /// </summary>
    private readonly Dictionary<Guid, Line> _axisLines = new();

    #region Properties

    /// <summary>
    /// ContentProperty on the class puts XAML child elements of the chart into this collection. The
    /// property has no change callback, so assigning a new collection neither subscribes to it nor
    /// redraws; OnApplyTemplate subscribes to whichever collection is present when it runs.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Bindable(true)]
    public ObservableCollection<Bar> Bars
    {
        get => (ObservableCollection<Bar>)GetValue(BarsProperty);
        set => SetValue(BarsProperty, value);
    }

    /// <summary>
    /// Like Bars, but for lines whose height above the baseline is given by each line's
    /// RelativePosition.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Bindable(true)]
    public ObservableCollection<RelativeAxisLine> AxisLines
    {
        get => (ObservableCollection<RelativeAxisLine>)GetValue(AxisLinesProperty);
        set => SetValue(AxisLinesProperty, value);
    }

    /// <summary>
    /// Horizontal gap between neighbouring bars; there is none before the first bar or after the
    /// last. Changing it reruns the whole layout through OnLayoutChanged.
    /// </summary>
    [TypeConverter(typeof(System.Windows.LengthConverter))]
    public double BarMargin
    {
        get => (double)GetValue(BarMarginProperty);
        set => SetValue(BarMarginProperty, value);
    }

    /// <summary>
    /// Distance from the canvas bottom up to the baseline. Bars stand on it through a Canvas.Bottom
    /// binding, and the height left for bars and axis lines is the canvas height minus this value.
    /// </summary>
    [TypeConverter(typeof(LengthConverter))]
    public double BaselineOffset
    {
        get => (double)GetValue(BaselineOffsetProperty);
        set => SetValue(BaselineOffsetProperty, value);
    }

    /// <summary>
    /// Maps a bar's share of the total (its value divided by the sum of all values) to a fraction
    /// of the available height; when null, the share is used as is. Example: with Math.Sqrt, a
    /// share of 0.25 gives half the available height.
    /// </summary>
    public Func<double, double> Scale
    {
        get => (Func<double, double>)GetValue(ScaleProperty);
        set => SetValue(ScaleProperty, value);
    }

    #endregion

    static RelativeBarChart()
    {
        // Makes WPF look up the default style keyed by this type, which is where the template with
        // the LayoutRoot canvas comes from.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(RelativeBarChart), new FrameworkPropertyMetadata(typeof(RelativeBarChart)));
    }

    public RelativeBarChart()
    {
        // Each instance gets its own empty collections, since the registrations give no default
        // value, and they exist before XAML content is added to them.
        Bars = new ObservableCollection<Bar>();
        AxisLines = new ObservableCollection<RelativeAxisLine>();
    }

    /// <inheritdoc />
    public override void OnApplyTemplate()
    {
        // Items added before the template was applied have no visuals, because OnBarAdded and
        // OnAxisLineAdded need LayoutRoot. So every present item is made a logical child and
        // subscribed to, both collections are then watched, and all visuals are rebuilt. The reset
        // methods set no sizes; the render methods do that, for example when OnRenderSizeChanged
        // runs.
        base.OnApplyTemplate();

        foreach (var bar in Bars)
        {
            AddLogicalChild(bar);
            bar.ValueChanged += Bar_ValueChanged;
        }

        foreach (var axisLine in AxisLines)
        {
            AddLogicalChild(axisLine);
            axisLine.RelativePositionChanged += AxisLine_RelativePositionChanged;
        }

        Bars.CollectionChanged += OnBarsChanged;
        AxisLines.CollectionChanged += OnAxisLinesChanged;

        ResetBars();
        ResetAxisLines();
    }

    /// <summary>
    /// Extension point for derived classes, called at the end of each bar collection change after
    /// visuals, heights and columns are updated; it does nothing here.
    /// </summary>
    protected virtual void OnBarsChanged(NotifyCollectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Heights and positions depend on the canvas size, so they are recomputed when it changes.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // OnLayoutChanged ignores its event arguments, so default ones are passed.
        OnLayoutChanged(this, default);
    }

    /// <summary>
    /// Change callback shared by BaselineOffset, BarMargin and Scale, also used on resize. It
    /// recomputes bar heights, then column widths and left edges, then axis line positions.
    /// </summary>
    private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RelativeBarChart chart)
        {
            chart.Render();
            chart.LayoutColumns();
            chart.RenderAxisLines();
        }
    }

    /// <summary>
    /// Example: Clamp(5, 12, double.MaxValue) gives 12. NaN comes back unchanged, since both
    /// comparisons are false for it.
    /// </summary>
    private static double Clamp(double value, double minimum, double maximum) =>
        value < minimum ? minimum : (value > maximum ? maximum : value);

    /// <summary>
    /// The switch updates the canvas for each action. The block after it updates logical children,
    /// ValueChanged subscriptions and dictionary entries. Heights and columns are then recomputed,
    /// and the virtual hook runs last.
    /// </summary>
    private void OnBarsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                if (e.NewItems is not null)
                {
#pragma warning disable CS8605 // Unboxing a possibly null value.
                    foreach (Bar bar in e.NewItems)
#pragma warning restore CS8605 // Unboxing a possibly null value.
                    {
                        OnBarAdded(bar);
                    }
                }

                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                // Visuals are taken off the canvas while their dictionary entries still exist; the
                // shared block below removes the entries afterwards. Without a template no visuals
                // were made, so no lookup happens.
                if (GetTemplateChild("LayoutRoot") is Canvas layoutRoot
                    && e.OldItems is not null)
                {
                    foreach (Bar bar in e.OldItems)
                    {
                        layoutRoot.Children.Remove(_borders[bar.Id]);
                        layoutRoot.Children.Remove(_labels[bar.Id]);
                    }
                }

                break;
            }
            case NotifyCollectionChangedAction.Replace:
            {
                if (e.NewItems is not null
                    && e.OldItems is not null)
                {
                    for (var index = 0; index < e.NewItems.Count; index++)
                    {
                        if (e.NewItems[index] is Bar newBar
                            && e.OldItems[index] is Bar oldBar)
                        {
                            // The old bar's Border and TextBlock are reused under the new bar's Id
                            // and rebound to it; the entries under the old Id are removed in the
                            // shared block below.
                            _borders[newBar.Id] = _borders[oldBar.Id];
                            _labels[newBar.Id] = _labels[oldBar.Id];

                            BuildBarVisual(newBar);
                        }
                    }
                }
                break;
            }
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
            {
                // A move changes the column order and a reset may change everything, so all bar
                // visuals are rebuilt from the current collection.
                ResetBars();
                break;
            }
        }

        // A move keeps the same items, so their logical-child status and handlers stay. Every
        // other action, Replace included, attaches the new items and detaches the old ones here.
        if (e.Action != NotifyCollectionChangedAction.Move)
        {
            if (e.NewItems is not null)
            {
                foreach (Bar bar in e.NewItems)
                {
                    AddLogicalChild(bar);
                    bar.ValueChanged += Bar_ValueChanged;
                }
            }

            if (e.OldItems is not null)
            {
                foreach (Bar bar in e.OldItems)
                {
                    _borders.Remove(bar.Id);
                    _labels.Remove(bar.Id);
                    RemoveLogicalChild(bar);
                    bar.ValueChanged -= Bar_ValueChanged;
                }
            }
        }

        // Adding or removing a bar changes the sum of values and the column count, so every bar's
        // height and width is recomputed; axis lines do not depend on bars and are left alone.
        Render();
        LayoutColumns();

        OnBarsChanged(e);
    }

    /// <summary>
    /// Mirrors the bar handler for axis lines, which each have one Line, and ends by repositioning
    /// every line.
    /// </summary>
    private void OnAxisLinesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                if (e.NewItems is not null)
                {
                    foreach (RelativeAxisLine axisLine in e.NewItems)
                    {
                        OnAxisLineAdded(axisLine);
                    }
                }

                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                // As with bars, the visual is looked up before the shared cleanup below removes
                // the dictionary entries.
                if (GetTemplateChild("LayoutRoot") is Canvas layoutRoot 
                    && e.OldItems is not null)
                {
                    foreach (RelativeAxisLine axisLine in e.OldItems)
                    {
                        layoutRoot.Children.Remove(_axisLines[axisLine.Id]);
                    }
                }

                break;
            }
            case NotifyCollectionChangedAction.Replace:
            {
                if (e.NewItems is not null
                    && e.OldItems is not null)
                {
                    for (var index = 0; index < e.NewItems.Count; index++)
                    {
                        if (e.NewItems[index] is RelativeAxisLine newAxisLine
                            && e.OldItems[index] is RelativeAxisLine oldAxisLine)
                        {
                            // The old line's visual is reused under the new line's Id and rebound
                            // to its stroke properties.
                            _axisLines[newAxisLine.Id] = _axisLines[oldAxisLine.Id];
                            BuildAxisLineVisual(newAxisLine);
                        }
                    }
                }
                break;
            }
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
            {
                ResetAxisLines();
                break;
            }
        }

        // As with bars, every action but a move attaches the new items and detaches the old ones.
        if (e.Action != NotifyCollectionChangedAction.Move)
        {
            if (e.NewItems is not null)
            {
                foreach (RelativeAxisLine axisLine in e.NewItems)
                {
                    AddLogicalChild(axisLine);
                    axisLine.RelativePositionChanged += AxisLine_RelativePositionChanged;
                }
            }

            if (e.OldItems is not null)
            {
                foreach (RelativeAxisLine axisLine in e.OldItems)
                {
                    _axisLines.Remove(axisLine.Id);
                    RemoveLogicalChild(axisLine);
                    axisLine.RelativePositionChanged -= AxisLine_RelativePositionChanged;
                }
            }
        }

        RenderAxisLines();
    }

    /// <summary>
    /// A value change alters the sum and so every bar's share, but column widths do not depend on
    /// values, so only Render runs.
    /// </summary>
    private void Bar_ValueChanged(object? sender, RoutedEventArgs e) => Render();

    private void AxisLine_RelativePositionChanged(object? sender, RoutedEventArgs e)
    {
        // Only the line whose position changed is moved.
        if (sender is RelativeAxisLine axisLine)
            RenderAxisLine(axisLine);
    }

    private void LayoutColumns()
    {
        var layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

        if (layoutRoot is not null)
        {
            // The canvas width minus the gaps is split into equal columns of at least 12 units.
            // Example: width 300, BarMargin 10 and three bars give (300 - 20) / 3 ≈ 93.3, with
            // left edges at 0, 103.3 and 206.7. With width 30, the same bars get 12 each, and the
            // columns run past the canvas edge. With no bars, the loop body never runs.
            var columnWidthWithoutMargin = layoutRoot.ActualWidth - BarMargin * (Bars.Count - 1);
            var columnWidth = columnWidthWithoutMargin / Bars.Count;
            columnWidth = Clamp(columnWidth, 12, double.MaxValue);

            var index = 0;

            foreach (var id in Bars.Select(item => item.Id))
            {
                var border = _borders[id];

                border.Width = columnWidth;
                Canvas.SetLeft(border, BarMargin * index + columnWidth * index);
                // The label shares the bar's left edge; its width is bound to the border's Width,
                // so centred text sits under the middle of the bar.
                Canvas.SetLeft(_labels[id], Canvas.GetLeft(border));

                index++;
            }
        }
    }

    private void Render()
    {
        var layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

        if (layoutRoot is not null)
        {
            // Example: canvas height 200, BaselineOffset 20 and values 1 and 3 give an available
            // height of 180, a sum of 4 and heights of 45 and 135.
            var sumOfRelativeWeights = Bars.Sum(item => item.Value);

            var availableHeight = layoutRoot.ActualHeight - BaselineOffset;

            foreach (var bar in Bars)
            {
                var border = _borders[bar.Id];

                var height = Scale is not null
                    ? availableHeight * Scale(bar.Value / sumOfRelativeWeights)
                    : availableHeight * bar.Value / sumOfRelativeWeights;

                // Non-positive results and NaN, such as 0 / 0 when the sum is zero, give zero
                // height; a larger result is cut to the available height, as with infinity from a
                // positive value over a zero sum.
                var actualHeight = height > 0.0 ? Clamp(height, 0.0, availableHeight) : 0.0;

                border.Height = actualHeight;

                // The label's top is the chart baseline plus the bar's own LabelOffset, so
                // labels sit below the baseline by a per-bar amount.
                Canvas.SetTop(_labels[bar.Id], layoutRoot.ActualHeight - BaselineOffset + bar.LabelOffset);
            }
        }
    }

    private void RenderAxisLines()
    {
        foreach (var axisLine in AxisLines)
        {
            RenderAxisLine(axisLine);
        }
    }

    /// <summary>
    /// Canvas y grows downward, so baseline * (1 - RelativePosition) puts position 0 on the
    /// baseline and 1 at the top. Example: height 200 and BaselineOffset 20 give baseline 180;
    /// position 0.5 gives y = 90. This is where the top of a bar holding half the total lands when
    /// Scale is null.
    /// </summary>
    private void RenderAxisLine(RelativeAxisLine axisLine)
    {
        var layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

        if (layoutRoot is not null)
        {
            var baseline = layoutRoot.ActualHeight - BaselineOffset;

            var line = _axisLines[axisLine.Id];

            line.Y1 = line.Y2 = baseline - baseline * axisLine.RelativePosition;

            line.X1 = 0.0;
            // Each line spans the whole canvas width, regardless of the bars.
            line.X2 = layoutRoot.ActualWidth;
        }
    }

    /// <summary>
    /// Discards every bar visual and creates fresh ones for the current Bars. It sets no sizes or
    /// positions; OnBarsChanged follows it with Render and LayoutColumns.
    /// </summary>
    private void ResetBars()
    {
        var layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

        if (layoutRoot is not null)
        {
            foreach (var border in _borders.Values)
            {
                layoutRoot.Children.Remove(border);
            }

            _borders.Clear();

            foreach (var label in _labels.Values)
            {
                layoutRoot.Children.Remove(label);
            }

            _labels.Clear();

            foreach (var bar in Bars)
            {
                OnBarAdded(bar);
            }
        }
    }

    /// <summary>
    /// The same for axis lines; OnAxisLinesChanged positions them afterwards with RenderAxisLines.
    /// </summary>
    private void ResetAxisLines()
    {
        var layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

        if (layoutRoot is not null)
        {
            foreach (var line in _axisLines.Values)
            {
                layoutRoot.Children.Remove(line);
            }

            _axisLines.Clear();

            foreach (var axisLine in AxisLines)
            {
                OnAxisLineAdded(axisLine);
            }
        }
    }

    private void OnBarAdded(Bar bar)
    {
        if (GetTemplateChild("LayoutRoot") is Canvas layoutRoot)
        {
            // As for axis lines, the visuals exist only when the template is present.
            _borders[bar.Id] = new Border();
            // Centred text, together with the width binding set in BuildBarVisual, keeps each
            // label under its bar.
            _labels[bar.Id] = new TextBlock { TextAlignment = TextAlignment.Center };
            layoutRoot.Children.Add(_borders[bar.Id]);
            layoutRoot.Children.Add(_labels[bar.Id]);
            BuildBarVisual(bar);
        }
    }

    private void OnAxisLineAdded(RelativeAxisLine axisLine)
    {
        var layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

        if (layoutRoot is not null)
        {
            _axisLines[axisLine.Id] = new Line();
            layoutRoot.Children.Add(_axisLines[axisLine.Id]);
            BuildAxisLineVisual(axisLine);
        }
    }

    /// <summary>
    /// The border's look is bound to the bar's own properties, and its Canvas.Bottom to the chart's
    /// BaselineOffset, so later changes apply without code here. Labels take their text from the
    /// bar, their width from the border and their font from the chart. On Replace, the new bindings
    /// take the place of those to the old bar.
    /// </summary>
    private void BuildBarVisual(Bar bar)
    {
        var border = _borders[bar.Id];
        var label = _labels[bar.Id];

        border.SetBinding(BackgroundProperty, new Binding("Background") { Source = bar });
        border.SetBinding(BorderBrushProperty, new Binding("BorderBrush") { Source = bar });
        border.SetBinding(BorderThicknessProperty, new Binding("BorderThickness") { Source = bar });
        border.SetBinding(Border.CornerRadiusProperty, new Binding("CornerRadius") { Source = bar });
        border.SetBinding(Canvas.BottomProperty, new Binding("BaselineOffset") { Source = this });

        label.SetBinding(TextBlock.TextProperty, new Binding("Label") { Source = bar });
        label.SetBinding(TextBlock.WidthProperty, new Binding("Width") { Source = border });
        label.SetBinding(FontSizeProperty, new Binding("FontSize") { Source = this });
        label.SetBinding(FontFamilyProperty, new Binding("FontFamily") { Source = this });
        label.SetBinding(FontWeightProperty, new Binding("FontWeight") { Source = this });
    }

    /// <summary>
    /// Only the stroke appearance is bound; RenderAxisLine sets the position.
    /// </summary>
    private void BuildAxisLineVisual(RelativeAxisLine axisLine)
    {
        var line = _axisLines[axisLine.Id];

        line.SetBinding(Shape.StrokeProperty, new Binding("Stroke") { Source = axisLine });
        line.SetBinding(Shape.StrokeThicknessProperty, new Binding("StrokeThickness") { Source = axisLine });
        line.SetBinding(Shape.StrokeDashArrayProperty, new Binding("StrokeDashArray") { Source = axisLine });
    }

    #region Property Holders

    /// <summary>
    /// Each holder registers one property on RelativeBarChart. BaselineOffset, BarMargin and Scale
    /// default to 0.0, 0.0 and null, and share OnLayoutChanged as their change callback, so
    /// changing any of them redraws the chart.
    /// </summary>
    private static class BaselineOffsetPropertyGenerator
    {
        public static readonly DependencyProperty BaselineOffsetProperty = DependencyProperty.Register(
            nameof(BaselineOffset), typeof(double), typeof(RelativeBarChart), new FrameworkPropertyMetadata(0.0, OnLayoutChanged));
    }

    /// <summary>
    /// Registered without metadata, so the default is null until the constructor assigns a
    /// collection.
    /// </summary>
    private static class BarsPropertyGenerator
    {
        public static readonly DependencyProperty BarsProperty = DependencyProperty.Register(
            nameof(Bars), typeof(ObservableCollection<Bar>), typeof(RelativeBarChart));
    }

    private static class AxisLinesPropertyGenerator
    {
        public static readonly DependencyProperty AxisLinesProperty = DependencyProperty.Register(
            nameof(AxisLines), typeof(ObservableCollection<RelativeAxisLine>), typeof(RelativeBarChart));
    }

    private static class BarMarginPropertyGenerator
    {
        public static readonly DependencyProperty BarMarginProperty = DependencyProperty.Register(
            nameof(BarMargin), typeof(double), typeof(RelativeBarChart), new FrameworkPropertyMetadata(0.0, OnLayoutChanged));
    }

    private static class ScalePropertyGenerator
    {
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            nameof(Scale), typeof(Func<double, double>), typeof(RelativeBarChart), new FrameworkPropertyMetadata(null, OnLayoutChanged));
    }

    #endregion
}
