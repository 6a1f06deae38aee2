// Stand-in for the CartesianChart control of LiveChartsCore.SkiaSharpView.WPF, the LiveCharts WPF
// package, which is not served here. Written from the meter's LiveChartsView.xaml (Series, XAxes,
// YAxes, SyncContext) and the served LiveChartsCore.SkiaSharpView API, not from the WPF package: it
// hands the series and axes to the served in-memory SKCartesianChart, which measures and draws them,
// and shows the drawn image. While loaded it draws again four times a second, holding SyncContext as
// it does, so points added on other threads under that lock appear and the axes' data bounds follow.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView.SKCharts;
using SkiaSharp;

namespace LiveChartsCore.SkiaSharpView.WPF;

/// <summary>
/// A cartesian chart of <see cref="Series"/> over <see cref="XAxes"/> and <see cref="YAxes"/>.
/// </summary>
public class CartesianChart : FrameworkElement
{
    public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
        nameof(Series), typeof(IEnumerable<ISeries>), typeof(CartesianChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty XAxesProperty = DependencyProperty.Register(
        nameof(XAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty YAxesProperty = DependencyProperty.Register(
        nameof(YAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty SyncContextProperty = DependencyProperty.Register(
        nameof(SyncContext), typeof(object), typeof(CartesianChart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    private readonly SKCartesianChart chart = new() { Background = SKColors.Transparent };
    private readonly DispatcherTimer timer;
    private WriteableBitmap? bitmap;

    public CartesianChart()
    {
        timer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Render, (sender, e) => InvalidateVisual(), Dispatcher);
        timer.Stop();
        Loaded += (sender, e) => timer.Start();
        Unloaded += (sender, e) => timer.Stop();
    }

    public IEnumerable<ISeries> Series
    {
        get => (IEnumerable<ISeries>)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }

    public IEnumerable<ICartesianAxis> XAxes
    {
        get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty);
        set => SetValue(XAxesProperty, value);
    }

    public IEnumerable<ICartesianAxis> YAxes
    {
        get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty);
        set => SetValue(YAxesProperty, value);
    }

    /// <summary>
    /// The object locked while the chart reads its series; writers of the series' values take the same lock.
    /// </summary>
    public object SyncContext
    {
        get => GetValue(SyncContextProperty);
        set => SetValue(SyncContextProperty, value);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        int width = (int)ActualWidth, height = (int)ActualHeight;

        if (width <= 0 || height <= 0 || Series is null)
        {
            return;
        }

        if (bitmap is null || bitmap.PixelWidth != width || bitmap.PixelHeight != height)
        {
            bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
        }

        chart.Width = width;
        chart.Height = height;
        chart.Series = Series;
        chart.XAxes = XAxes ?? [];
        chart.YAxes = YAxes ?? [];
        chart.SyncContext = SyncContext ?? chart;

        lock (chart.SyncContext)
        {
            using var image = chart.GetImage();
            bitmap.Lock();
            image.ReadPixels(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul), bitmap.BackBuffer, bitmap.BackBufferStride, 0, 0);
            bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            bitmap.Unlock();
        }

        drawingContext.DrawImage(bitmap, new Rect(0, 0, width, height));
    }
}
