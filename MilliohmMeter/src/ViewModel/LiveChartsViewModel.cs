/*
 * Drives a live chart of temperature-compensated resistance and temperature plotted against
 * elapsed time from a data collector. Each DataCaptured event adds one point to each line at the
 * current elapsed time and feeds the two MovingAverage buffers. It then advances time by half a
 * second and calls ChartRanges, which recomputes the error states and, in Auto mode, the axis
 * bounds. The chart shows a five-minute window. When the next sample would run past its end, the
 * window jumps forward five minutes and both lines and averages are emptied, as they also are on a
 * channel change. Bindable color, size, unit and bound properties push their values into the
 * series and axis objects through their change hooks.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;
using MilliohmMeter.Properties;
using Quarovel;
using Quarovel.Utilities;
using SkiaSharp;

namespace MilliohmMeter.ViewModel;

// The ObservableObject attribute supplies SetProperty and PropertyChanged, used both by the
// generated properties and by the hand-written setters below.
[ObservableObject]
#pragma warning disable CA1001
public partial class LiveChartsViewModel
#pragma warning restore CA1001
{
    private const double freq = 1D;
    private static readonly TimeSpan visibleTimeSpan = TimeSpan.FromMinutes(5D);
    /// <summary>
    /// Each sample is placed exactly half a second after the previous one, whenever it actually
    /// arrives; the X axis UnitWidth uses the same spacing.
    /// </summary>
    private static readonly TimeSpan sampleInterval = TimeSpan.FromMilliseconds(500);
    /// <summary>
    /// Fixed ids used as keys into the series and axis dictionaries, so handlers look up a line or
    /// axis by id rather than by position.
    /// </summary>
    private readonly Guid temperatureAxis = Guid.NewGuid();
    private readonly Guid resistanceAxis = Guid.NewGuid();
    private readonly Guid timeAxis = Guid.NewGuid();
    private readonly Guid resistanceSeriesId = Guid.NewGuid();
    private readonly Guid temperatureSeriesId = Guid.NewGuid();
    /// <summary>
    /// Built with 7; their Max and Min feed the error checks in ChartRanges, and only non-null
    /// samples are pushed.
    /// </summary>
    private readonly MovingAverage resistances = new(7);
    private readonly MovingAverage temperatures = new(7);
    private readonly ObservableCollection<TimeSpanPoint> resistanceChartPoints = new();
    private readonly ObservableCollection<TimeSpanPoint> temperatureChartPoints = new();
    [ObservableProperty]
    private double maximumResistance;
    [ObservableProperty]
    private double minimumResistance;
    [ObservableProperty]
    private double maximumTemperature;
    [ObservableProperty]
    private double minimumTemperature;
    [ObservableProperty]
    private double resistanceUpperBound;
    [ObservableProperty]
    private double resistanceLowerBound;
    [ObservableProperty]
    private double temperatureUpperBound;
    [ObservableProperty]
    private double temperatureLowerBound;
    [ObservableProperty]
    private SKColor resistanceColor;
    [ObservableProperty]
    private SKColor temperatureColor;
    [ObservableProperty]
    private SKColor textColor;
    [ObservableProperty]
    private SKColor gridColor;
    [ObservableProperty]
    private double axisTextSize;
    [ObservableProperty]
    private double axisLabelSize;
    [ObservableProperty]
    private MeasurementUnits measurementUnits;
    /// <summary>
    /// X holds the window start and Y its end, both in ticks; the first window runs from 0 to five
    /// minutes.
    /// </summary>
    private SKPoint timeWindow = new(0F, (float)visibleTimeSpan.Ticks);
    private TimeSpan elapsedTime = TimeSpan.Zero;
    private ChartSeriesErrorKind resistanceError;
    private ChartSeriesErrorKind temperatureError;
    /// <summary>
    /// Initial modes come from the stored settings and are kept in step afterwards by
    /// PropertyChangedHandler.
    /// </summary>
    private RangeMode resistanceRangeMode = Settings.Default.ResistanceRangeMode;
    private RangeMode temperatureRangeMode = Settings.Default.TemperatureRangeMode;
    private readonly IDictionary<Guid, ISeries> series = new Dictionary<Guid, ISeries>();
    private readonly IDictionary<Guid, ICartesianAxis> yaxes = new Dictionary<Guid, ICartesianAxis>();
    private readonly IDictionary<Guid, ICartesianAxis> xaxes = new Dictionary<Guid, ICartesianAxis>();
    private readonly double outOfRangeThreshold;
    private readonly object sync = new();
    /// <summary>
    /// maxSpec is kept as OutOfRangeThreshold. The temperature series and axis start hidden when
    /// the stored temperature range mode is Off.
    /// </summary>
    public LiveChartsViewModel(IQuarovelDataCollector collector, double maxSpec)
    {
        ArgumentNullException.ThrowIfNull(collector, nameof(collector));
        // Range mode changes made in the settings reach this object through this handler.
        Settings.Default.PropertyChanged += PropertyChangedHandler;
        outOfRangeThreshold = maxSpec;
        // ScalesYAt 0 and 1 follow the order in which the resistance and temperature Y axes are
        // added below.
        Series.Add(resistanceSeriesId, new IdentifiableLineSeries<TimeSpanPoint>
        {
            Id = resistanceSeriesId,
            Name = Resources.Resistance,
            Values = resistanceChartPoints,
            Fill = null,
            ScalesYAt = 0,
            GeometrySize = 0D,
            LineSmoothness = 0D
        });
        // At this point MeasurementUnits still holds its default; OnMeasurementUnitsChanged
        // renames the line when the units are later set.
        Series.Add(temperatureSeriesId, new IdentifiableLineSeries<TimeSpanPoint>
        {
            Id = temperatureSeriesId,
            Name = MeasurementUnits == MeasurementUnits.Imperial ? MilliohmTester.Properties.Resources.SymbolFahrenheit : MilliohmTester.Properties.Resources.SymbolCelsius,
            Values = temperatureChartPoints,
            Fill = null,
            ScalesYAt = 1,
            GeometrySize = 0D,
            LineSmoothness = 0D,
            IsVisible = temperatureRangeMode != RangeMode.Off
        });
        // Both limits start from the bound properties, so they have values, and the bound change
        // hooks below only update limits that already have a value.
        YAxes.Add(resistanceAxis, new IdentifiableAxis
        {
            Id = resistanceAxis,
            Name = Resources.Resistance,
            MaxLimit = ResistanceUpperBound,
            MinLimit = ResistanceLowerBound,
            Padding = new Padding(0D, 10D, 0D, 2D)
        });
        YAxes.Add(temperatureAxis, new IdentifiableAxis
        {
            Id = temperatureAxis,
            Name = MeasurementUnits == MeasurementUnits.Imperial ? MilliohmTester.Properties.Resources.SymbolFahrenheit : MilliohmTester.Properties.Resources.SymbolCelsius,
            MaxLimit = TemperatureUpperBound,
            MinLimit = TemperatureLowerBound,
            Position = AxisPosition.End,
            ShowSeparatorLines = false,
            IsVisible = temperatureRangeMode != RangeMode.Off,
            Padding = new Padding(0D, 2D, 0D, 10D)
        });
        // Axis values are ticks; for example 3,000,000,000 ticks is labeled as the five-minute
        // TimeSpan in the culture's short "g" format. Labels are kept at least ten seconds apart.
        XAxes.Add(timeAxis, new IdentifiableAxis
        {
            Id = timeAxis,
            Labeler = static (value) => TimeSpan.FromTicks((long)value).ToString("g", CultureInfo.CurrentCulture),
            UnitWidth = TimeSpan.FromSeconds(1D).Ticks / 2D,
            MinStep = TimeSpan.FromSeconds(10D).Ticks,
            MinLimit = 0D,
            MaxLimit = timeWindow.Y
        });
        // Subscribed last, after every series and axis is in the dictionaries, since both handlers
        // look them up.
        collector.DataCaptured += DataCapturedHandler;
        collector.ChannelChanged += ChannelChangedHandler;
    }
    public IDictionary<Guid, ISeries> Series => series;
    public IDictionary<Guid, ICartesianAxis> YAxes => yaxes;
    public IDictionary<Guid, ICartesianAxis> XAxes => xaxes;
    public double OutOfRangeThreshold => outOfRangeThreshold;
    /// <summary>
    /// Exposed so code outside the class can hold the same lock that guards the point collections
    /// and averages here.
    /// </summary>
    public object Sync => sync;
    public ChartSeriesErrorKind ResistanceError
    {
        get => resistanceError;
        // The discard drops SetProperty's changed flag; PropertyChanged is raised only when the
        // value differs.
        private set => _ = SetProperty(ref resistanceError, value);
    }
    public ChartSeriesErrorKind TemperatureError
    {
        get => temperatureError;
        private set => _ = SetProperty(ref temperatureError, value);
    }
    private SKPoint TimeWindow
    {
        get => timeWindow;
        set
        {
            // The X axis limits are rewritten only when the window really changes.
            if (SetProperty(ref timeWindow, value))
            {
                var axis = XAxes[timeAxis];
                axis.MinLimit = timeWindow.X;
                axis.MaxLimit = timeWindow.Y;
            }
        }
    }
    /// <summary>
    /// For example 25 °C gives 1.8 × 25 + 32 = 77 °F.
    /// </summary>
    private static double CelsiusToFahrenheit(double celsius) => 1.8D * celsius + 32D;
    /// <summary>
    /// A new channel starts an empty chart: both lines and moving averages are cleared and time
    /// starts again at zero in the first window.
    /// </summary>
    private void ChannelChangedHandler(object? sender, ChannelChangedEventArgs arg)
    {
        lock (Sync)
        {
            resistances.Clear();
            resistanceChartPoints.Clear();
            temperatureChartPoints.Clear();
            temperatures.Clear();
            elapsedTime = TimeSpan.Zero;
        }
        // Resetting to the first window happens after the lock is released; the TimeWindow setter
        // then moves the X axis back to 0–5 minutes.
        TimeWindow = new SKPoint(0F, (float)visibleTimeSpan.Ticks);
    }
    private void DataCapturedHandler(object? sender, DataCapturedEventArgs arg)
    {
        // With a 0–5:00 window, a sample at 4:59.5 still fits (4:59.5 + 0.5 is not past 5:00). The
        // next, at 5:00, gives 5:00.5 > 5:00 and triggers the jump.
        if (elapsedTime + sampleInterval > TimeSpan.FromTicks((long)TimeWindow.Y))
        {
            // The old end becomes the new start: 0–5:00 becomes 5:00–10:00. Elapsed time keeps
            // running rather than restarting.
            TimeWindow = new SKPoint(TimeWindow.Y, (float)(TimeSpan.FromTicks((long)TimeWindow.Y) + visibleTimeSpan).Ticks);
            lock (Sync)
            {
                resistances.Clear();
                resistanceChartPoints.Clear();
                temperatureChartPoints.Clear();
                temperatures.Clear();
            }
        }
        double? temperature = null;
        // A NaN reading becomes a null point, which still takes its time slot and leaves a gap in
        // the line.
        if (!double.IsNaN(arg.Temperature))
        {
            temperature = MeasurementUnits == MeasurementUnits.Imperial
                ? Math.Round(CelsiusToFahrenheit(arg.Temperature), 1)
                : Math.Round(arg.Temperature, 1);
        }
        double? resistance = null;
        if (!double.IsNaN(arg.TempCompensatedData))
        {
            // Rounded to one decimal, so 12.34 becomes 12.3; temperatures are converted first and
            // rounded after.
            resistance = Math.Round(arg.TempCompensatedData, 1);
        }
        lock (Sync)
        {
            // Both lines receive a point on every sample, null or not, so they stay aligned in
            // time.
            resistanceChartPoints.Add(new TimeSpanPoint(elapsedTime, resistance));
            if (resistance.HasValue)
                resistances.Push(resistance.Value);
            temperatureChartPoints.Add(new TimeSpanPoint(elapsedTime, temperature));
            if (temperature.HasValue)
                temperatures.Push(temperature.Value);
        }
        elapsedTime += sampleInterval;
        // Ranges are recomputed after the new point is in the collections, so they include it.
        ChartRanges();
    }
    private void ChartRanges()
    {
        if (resistanceChartPoints.Count > 0)
        {
            double? maxResistance = resistances.Max;
            double? minResistance = resistances.Min;
            // In Off mode no check runs, so ResistanceError keeps whatever value it last had.
            if (resistanceRangeMode != RangeMode.Off)
            {
                // Spec limits take priority: OutOfBounds compares the moving-average extremes to
                // the spec fields and is set in every mode except Off. Comparisons with a null
                // extreme are false, so an empty average reports no error.
                ResistanceError = maxResistance > MaximumResistance || minResistance < MinimumResistance
                    ? ChartSeriesErrorKind.OutOfBounds
                    : ChartSeriesErrorKind.None;
            }
            if (resistanceRangeMode == RangeMode.Auto)
            {
                var axis = YAxes[resistanceAxis];
                // In Auto mode the axis follows the data: for data from 3.4 to 7.6 the bounds
                // become 2 and 9. The resistance floor is clamped at zero; temperature is not,
                // since it can be negative.
                ResistanceUpperBound = Math.Round(axis.DataBounds.Max) + 1D;
                ResistanceLowerBound = Math.Round(axis.DataBounds.Min) - 1D;
                // Data bottoming out at 0.3 gives Math.Round(0.3) − 1 = −1, which is raised to 0.
                if (ResistanceLowerBound < 0D)
                {
                    ResistanceLowerBound = 0D;
                }
            }
            else if (resistanceRangeMode == RangeMode.Manual && ResistanceError != ChartSeriesErrorKind.OutOfBounds)
            {
                // Manual mode flags OutOfRange when the extremes leave the user-set axis bounds.
                // Since the spec check above runs first on each call, OutOfBounds always wins, and
                // Auto mode never sets OutOfRange.
                ResistanceError = maxResistance > ResistanceUpperBound || minResistance < ResistanceLowerBound
                    ? ChartSeriesErrorKind.OutOfRange
                    : ChartSeriesErrorKind.None;
            }
        }
        if (temperatureChartPoints.Count > 0)
        {
            double? maxTemperature = temperatures.Max;
            double? minTemperature = temperatures.Min;
            // Same rules as resistance: Off leaves TemperatureError unchanged, and the spec limits
            // are checked first.
            if (temperatureRangeMode != RangeMode.Off)
            {
                TemperatureError = maxTemperature > MaximumTemperature || minTemperature < MinimumTemperature
                    ? ChartSeriesErrorKind.OutOfBounds
                    : ChartSeriesErrorKind.None;
            }
            if (temperatureRangeMode == RangeMode.Auto)
            {
                var axis = YAxes[temperatureAxis];
                // Without a floor, data from −3.4 to 2.2 gives bounds of −4 and 3.
                TemperatureUpperBound = Math.Round(axis.DataBounds.Max) + 1D;
                TemperatureLowerBound = Math.Round(axis.DataBounds.Min) - 1D;
            }
            else if (temperatureRangeMode == RangeMode.Manual && TemperatureError != ChartSeriesErrorKind.OutOfBounds)
            {
                TemperatureError = maxTemperature > TemperatureUpperBound || minTemperature < TemperatureLowerBound
                    ? ChartSeriesErrorKind.OutOfRange
                    : ChartSeriesErrorKind.None;
            }
        }
    }
    private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs arg)
    {
        // Matched by property name string. Each range mode change is saved to the settings
        // immediately.
        if (arg.PropertyName == "ResistanceRangeMode")
        {
            resistanceRangeMode = Settings.Default.ResistanceRangeMode;
            Settings.Default.Save();
        }
        if (arg.PropertyName == "TemperatureRangeMode")
        {
            // Showing happens before the stored mode changes and hiding after it, so the series
            // and axis become visible before a non-Off mode takes effect and stay visible until
            // Off is stored.
            bool hide = false;
            if (Settings.Default.TemperatureRangeMode != RangeMode.Off)
            {
                Series[temperatureSeriesId].IsVisible = true;
                YAxes[temperatureAxis].IsVisible = true;
            }
            else
            {
                hide = true;
            }
            temperatureRangeMode = Settings.Default.TemperatureRangeMode;
            Settings.Default.Save();
            if (hide)
            {
                Series[temperatureSeriesId].IsVisible = false;
                YAxes[temperatureAxis].IsVisible = false;
            }
        }
    }
    /// <summary>
    /// Paints a line's stroke and point geometry, and its Y axis name and labels, in one color. The
    /// font family is chosen by the prefix of the current culture's English name, and the default
    /// is kept when no prefix matches.
    /// </summary>
    private void ApplySeriesColor(Guid seriesId, Guid axisId, SKColor color)
    {
        string fontFamily = "Roboto";
        if (CultureInfo.CurrentCulture.EnglishName.StartsWith("Chinese (Simplified", StringComparison.OrdinalIgnoreCase))
        {
            fontFamily = "Microsoft Yahei";
        }
        if (CultureInfo.CurrentCulture.EnglishName.StartsWith("Chinese (Traditional", StringComparison.OrdinalIgnoreCase))
        {
            fontFamily = "Microsoft JhengHei";
        }
        if (CultureInfo.CurrentCulture.EnglishName.StartsWith("Japanese", StringComparison.OrdinalIgnoreCase))
        {
            fontFamily = "MS Gothic";
        }
        if (CultureInfo.CurrentCulture.EnglishName.StartsWith("Korean", StringComparison.OrdinalIgnoreCase))
        {
            fontFamily = "Malgun Gothic";
        }
        ((IdentifiableLineSeries<TimeSpanPoint>)Series[seriesId]).Stroke = new SolidColorPaint(color, 1F);
        ((IdentifiableLineSeries<TimeSpanPoint>)Series[seriesId]).GeometryStroke = new SolidColorPaint(color, 1F);
        ((IdentifiableLineSeries<TimeSpanPoint>)Series[seriesId]).GeometryFill = new SolidColorPaint(color, 1F);
        YAxes[axisId].NamePaint = new SolidColorPaint
        {
            Color = color,
            FontFamily = fontFamily,
            StrokeThickness = 1F
        };
        YAxes[axisId].LabelsPaint = new SolidColorPaint
        {
            Color = color,
            FontFamily = fontFamily,
            StrokeThickness = 1F
        };
    }
    /// <summary>
    /// Writes both limits, so the axis always receives the current pair. When Auto mode sets upper
    /// then lower, the first call pairs the new upper with the old lower, and the lower hook then
    /// completes the pair.
    /// </summary>
    partial void OnResistanceUpperBoundChanged(double value)
    {
        var axis = YAxes[resistanceAxis];
        if (axis.MaxLimit.HasValue)
        {
            axis.MinLimit = ResistanceLowerBound;
            axis.MaxLimit = value;
        }
    }
    /// <summary>
    /// Mirrors the upper-bound hook, updating only when MinLimit already has a value.
    /// </summary>
    partial void OnResistanceLowerBoundChanged(double value)
    {
        var axis = YAxes[resistanceAxis];
        if (axis.MinLimit.HasValue)
        {
            axis.MinLimit = value;
            axis.MaxLimit = ResistanceUpperBound;
        }
    }
    /// <summary>
    /// Same pairing as the resistance hooks, applied to the temperature axis.
    /// </summary>
    partial void OnTemperatureUpperBoundChanged(double value)
    {
        var axis = YAxes[temperatureAxis];
        if (axis.MaxLimit.HasValue)
        {
            axis.MinLimit = TemperatureLowerBound;
            axis.MaxLimit = value;
        }
    }
    partial void OnTemperatureLowerBoundChanged(double value)
    {
        var axis = YAxes[temperatureAxis];
        if (axis.MinLimit.HasValue)
        {
            axis.MinLimit = value;
            axis.MaxLimit = TemperatureUpperBound;
        }
    }
    partial void OnResistanceColorChanged(SKColor value) => ApplySeriesColor(resistanceSeriesId, resistanceAxis, value);
    partial void OnTemperatureColorChanged(SKColor value) => ApplySeriesColor(temperatureSeriesId, temperatureAxis, value);
    /// <summary>
    /// Covers every axis in both collections. Each axis gets its own dashed paint (2 on, 2 off), so
    /// no paint instance is shared.
    /// </summary>
    partial void OnGridColorChanged(SKColor value)
    {
        foreach (var axis in YAxes.Values.Union(XAxes.Values).OfType<IdentifiableAxis>())
        {
            var paint = new SolidColorPaint(value, 1F)
            {
                PathEffect = new DashEffect(new float[] { 2F, 2F }, 1F)
            };
            axis.SeparatorsPaint = paint;
        }
    }
    /// <summary>
    /// Applies the tick label size to all X and Y axes alike.
    /// </summary>
    partial void OnAxisTextSizeChanged(double value)
    {
        foreach (var axis in YAxes.Values.Union(XAxes.Values).OfType<IdentifiableAxis>())
        {
            axis.TextSize = value;
        }
    }
    /// <summary>
    /// Applies the axis title size to all X and Y axes alike.
    /// </summary>
    partial void OnAxisLabelSizeChanged(double value)
    {
        foreach (var axis in YAxes.Values.Union(XAxes.Values).OfType<IdentifiableAxis>())
        {
            axis.NameTextSize = value;
        }
    }
    /// <summary>
    /// Renames only the temperature line and axis; points already plotted keep the values they were
    /// converted with.
    /// </summary>
    partial void OnMeasurementUnitsChanged(MeasurementUnits value)
    {
        string temperatureUnitName = value == MeasurementUnits.Imperial
            ? MilliohmTester.Properties.Resources.SymbolFahrenheit
            : MilliohmTester.Properties.Resources.SymbolCelsius;
        Series[temperatureSeriesId].Name = temperatureUnitName;
        YAxes[temperatureAxis].Name = temperatureUnitName;
    }
}
