using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using DRALAVEX.DeviceModel;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using MilliohmMeter;
using MilliohmMeter.Properties;
using MilliohmMeter.ViewModel;
using MilliohmTester;
using Quarovel;
using Quarovel.Plugins;
using SkiaSharp;
using Velbebex.Development.Devices;

namespace OBDAVIA.Tests;

public class MilliohmMeterTests
{
    // Settings are saved under the user's LocalApplicationData (~/.local/share), whose path is fixed
    // at the first settings read of the process: a temporary HOME from the start.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void UseTemporaryHome()
    {
        string home = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(home, ".local", "share"));
        Environment.SetEnvironmentVariable("HOME", home);
    }

    // The collector on the demo device, as the plug-in joins them; every event is recorded in order.
    private static (QuarovelUnidirectionalDataCollector, ConcurrentQueue<EventArgs>) Collector(IQuarovel? device = null)
    {
        var collector = new QuarovelUnidirectionalDataCollector { Device = device ?? new QuarovelDemoDevice() };
        var events = new ConcurrentQueue<EventArgs>();
        collector.ChannelChanged += (_, e) => events.Enqueue(e);
        collector.DataCaptureStarted += (_, e) => events.Enqueue(e);
        collector.DataCaptured += (_, e) => events.Enqueue(e);
        collector.DataCaptureStopped += (_, e) => events.Enqueue(e);
        return (collector, events);
    }

    private static bool Captured(ConcurrentQueue<EventArgs> events, int count) =>
        SpinWait.SpinUntil(() => events.OfType<DataCapturedEventArgs>().Count() >= count, 5000);

    // The events in order, a run of readings as one "Data".
    private static string Kinds(IEnumerable<EventArgs> events)
    {
        var kinds = events.Select(e => e switch
        {
            ChannelChangedEventArgs c => $"Channel {c.Phase}",
            DataCaptureStartedEventArgs s => $"Started {s.Phase}",
            DataCaptureStoppedEventArgs s => $"Stopped {s.Reason}",
            _ => "Data",
        }).ToList();
        return string.Join(",", kinds.Where((k, i) => i == 0 || k != "Data" || kinds[i - 1] != "Data"));
    }

    // The resistance line first, then the temperature line.
    private static List<TimeSpanPoint>[] Lines(LiveChartsViewModel chart) =>
        chart.Series.Values.Select(s => ((LineSeries<TimeSpanPoint>)s).Values!.ToList()).ToArray();

    [Fact]
    public void Capture_OnAPhase_PlotsCompensatedResistanceAndTemperature()
    {
        var (collector, events) = Collector();
        var chart = new LiveChartsViewModel(collector, 2000);
        collector.StartCapture(MotorPhase.PhaseUV);
        Assert.True(Captured(events, 2));
        collector.StopCapture();
        Assert.False(collector.IsCapturing);

        Assert.Equal("Channel PhaseUV,Started PhaseUV,Data,Stopped Cancelled", Kinds(events));
        var data = events.OfType<DataCapturedEventArgs>().ToList();
        // Working less holding pulse: the demo's UV row reads 1.512 of its row 0.
        Assert.All(data, d => Assert.InRange(d.DataPoint, 511, 513));
        Assert.All(data, d => Assert.Equal(275.5, d.Temperature));
        Assert.Equal(ConductorManager.Current.Default, data[0].Conductor);
        Assert.InRange(data[0].TempCompensatedData, 245, 260);

        var lines = Lines(chart);
        Assert.Equal(data.Select(d => (double?)Math.Round(d.TempCompensatedData, 1)), lines[0].Select(p => p.Value));
        Assert.All(lines[1], p => Assert.Equal(275.5, p.Value));
        Assert.Equal(new[] { TimeSpan.Zero, TimeSpan.FromMilliseconds(500) }, lines[0].Take(2).Select(p => p.TimeSpan));
        Assert.Equal(Resources.Resistance, chart.Series.Values.First().Name);

        // A specific Chinese culture also names its region; the axis text still takes the CJK font.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("zh-Hans-CN");
        chart.ResistanceColor = SKColors.Red;
        CultureInfo.CurrentCulture = culture;
        Assert.Equal("Microsoft Yahei", ((SolidColorPaint)chart.YAxes.Values.First().NamePaint!).FontFamily);
    }

    [Fact]
    public void ChannelChange_WhileCapturing_ResetsTheChartAndCapturesTheNewPhase()
    {
        var (collector, events) = Collector();
        var chart = new LiveChartsViewModel(collector, 2000);
        collector.StartCapture(MotorPhase.PhaseUV);
        Assert.True(Captured(events, 2));

        int before = events.OfType<DataCapturedEventArgs>().Count();
        collector.SetChannel(MotorPhase.PhaseVW);
        Assert.True(collector.IsCapturing);
        Assert.Equal(MotorPhase.PhaseVW, collector.Phase);
        Assert.True(Captured(events, before + 2));
        collector.StopCapture();

        var change = events.SkipWhile(e => e is not DataCaptureStoppedEventArgs).ToList();
        Assert.Equal("Stopped Configuration,Channel PhaseVW,Started PhaseVW,Data,Stopped Cancelled", Kinds(change));
        var data = change.OfType<DataCapturedEventArgs>().ToList();
        Assert.All(data, d => Assert.InRange(d.DataPoint, 504, 506));
        var lines = Lines(chart);
        Assert.Equal(data.Count, lines[0].Count);
        Assert.Equal(TimeSpan.Zero, lines[0][0].TimeSpan);
    }

    [Fact]
    public void Collector_TakesTheSettingsConductorAndKeepsItsStartStopRules()
    {
        Settings.Default.WindingConductor = Conductor.Aluminum.Id;
        var (collector, events) = Collector();
        Settings.Default.WindingConductor = ConductorManager.Current.Default.Id;
        Assert.Equal(Conductor.Aluminum, collector.Conductor);

        // Idle, a channel change only changes the phase and a stop does nothing.
        collector.SetChannel(MotorPhase.PhaseWV);
        collector.StopCapture();
        Assert.Equal((false, MotorPhase.PhaseWV), (collector.IsCapturing, collector.Phase));

        // A second start while capturing is ignored; a stopped capture starts again; Dispose ends it.
        collector.StartCapture(MotorPhase.PhaseUV);
        collector.StartCapture(MotorPhase.PhaseVU);
        collector.StopCapture();
        collector.StartCapture(MotorPhase.PhaseVU);
        Assert.True(collector.IsCapturing);
        collector.Dispose();
        Assert.False(collector.IsCapturing);
        Assert.Equal("Channel PhaseWV,Channel PhaseUV,Started PhaseUV,Stopped Cancelled,Channel PhaseVU,Started PhaseVU,Stopped Cancelled",
            Kinds(events.Where(e => e is not DataCapturedEventArgs)));
    }

    // A device that answers at once with a reading and then fails, as a tester pulled off the USB port.
    public class FailingDevice : DispatchProxy
    {
        private readonly QuarovelDemoDevice demo = new();

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name != nameof(IQuarovel.PollAdcReadings))
                return method.Invoke(demo, args);
            ((DataReady)args![2]!)(demo.GetAdcReadings(1), 20);
            return Task.FromException(new DeviceDisconnectedException());
        }
    }

    [Fact]
    public void DeviceFault_DuringPolling_StopsWithFault()
    {
        var (collector, events) = Collector(DispatchProxy.Create<IQuarovel, FailingDevice>());
        bool? capturingWhenStopped = null;
        collector.DataCaptureStopped += (_, _) => capturingWhenStopped = collector.IsCapturing;
        collector.StartCapture(MotorPhase.PhaseUV);
        Assert.True(SpinWait.SpinUntil(() => capturingWhenStopped.HasValue, 5000));

        // The reading came before the polling task returned: the calibration was read already.
        Assert.Equal("Channel PhaseUV,Data,Started PhaseUV,Stopped Fault", Kinds(events));
        Assert.False(capturingWhenStopped);
        Assert.False(collector.IsCapturing);
    }

    [Fact]
    public void FailedStart_OnTheBoard_LeavesTheCollectorFreeToStartAgain()
    {
        // The stand-in board takes the relays; its calibration stops at a hidden constant.
        using var board = new Velbebex.Development.Devices.Quarovel(new Mt03aBoard.Board());
        board.Open();
        var (collector, events) = Collector(board);

        string first = Assert.Throws<NotSupportedException>(() => collector.StartCapture(MotorPhase.PhaseUV)).Message;
        Assert.False(collector.IsCapturing);
        Assert.Equal(first, Assert.Throws<NotSupportedException>(() => collector.StartCapture(MotorPhase.PhaseVW)).Message);
        Assert.Equal((false, RelaySetting.CH_BC), (collector.IsCapturing, board.CurrentRelay));
        Assert.Equal("Channel PhaseUV,Channel PhaseVW", Kinds(events));
    }

    [Fact]
    public void RangeModesAndLimits_FlagReadingsAndFollowUnits()
    {
        Settings.Default.ResistanceRangeMode = RangeMode.Manual;
        Settings.Default.TemperatureRangeMode = RangeMode.Manual;
        var (collector, events) = Collector();
        // The demo reads about 252 milliohm (compensated) at 275.5 degC (527.9 degF).
        LiveChartsViewModel Chart(double maxResistance, double upperBound, MeasurementUnits units) => new(collector, 2000)
        {
            MeasurementUnits = units,
            MaximumResistance = maxResistance, ResistanceLowerBound = 0, ResistanceUpperBound = upperBound,
            MinimumTemperature = -40, MaximumTemperature = 600, TemperatureLowerBound = -40, TemperatureUpperBound = 600,
        };
        var aboveSpec = Chart(200, 2000, MeasurementUnits.Metric);
        var aboveRange = Chart(2000, 100, MeasurementUnits.Metric);
        var inside = Chart(2000, 2000, MeasurementUnits.Imperial);
        var meter = new MilliohmMeterViewModel(collector, 2000);
        collector.StartCapture(MotorPhase.PhaseUV);
        Assert.True(Captured(events, 1));
        collector.StopCapture();

        Assert.Equal(ChartSeriesErrorKind.OutOfBounds, aboveSpec.ResistanceError);
        Assert.Equal(ChartSeriesErrorKind.OutOfRange, aboveRange.ResistanceError);
        Assert.Equal(ChartSeriesErrorKind.None, inside.ResistanceError);
        Assert.Equal(ChartSeriesErrorKind.None, inside.TemperatureError);
        Assert.Equal(("°C", 275.5), (aboveSpec.YAxes.Values.Last().Name, Lines(aboveSpec)[1][0].Value));
        Assert.Equal(("°F", 527.9), (inside.YAxes.Values.Last().Name, Lines(inside)[1][0].Value));

        // Off hides the temperature and is saved at once.
        Assert.True(meter.IsTemperatureVisible);
        Settings.Default.TemperatureRangeMode = RangeMode.Off;
        Assert.False(inside.YAxes.Values.Last().IsVisible || inside.Series.Values.Last().IsVisible);
        Assert.False(meter.IsTemperatureVisible || meter.CurrentMeasurementItem.IsSecondaryVisible);
        Assert.False(new LiveChartsViewModel(collector, 2000).YAxes.Values.Last().IsVisible);
        Settings.Default.Reload();
        Assert.Equal(RangeMode.Off, Settings.Default.TemperatureRangeMode);
        Settings.Default.ResistanceRangeMode = Settings.Default.TemperatureRangeMode = RangeMode.Auto;
    }

    // What the WPF plug-in adds to the core: its content, the print document, the demo-mode connection and the calls of its buttons.
    private sealed class MeterPlugin : MilliohmMeterPlugin
    {
        public override object? Content => null;
        public override object GetPrintDocument() => "chart";
        public void Connect() => BeginDeviceConnection(false, true);
        public bool Start(MotorPhase phase) => StartCapture(phase);
        public void Stop() => StopCapture();
        public QuarovelUnidirectionalDataCollector Collector => DataCollector;
    }

    [Fact]
    public void Plugin_InDemoMode_ConnectsTheDemoDevice()
    {
        using var plugin = new MeterPlugin();
        int printChanges = 0;
        ((IQuarovelPluginPrintable)plugin).RegisterNotifyCanExecutePrintChanged(() => printChanges++);
        Assert.False(plugin.CanExecutePrint());
        plugin.Connect();

        Assert.True(plugin.CanExecutePrint() && printChanges > 0);
        Assert.IsType<QuarovelDemoDevice>(plugin.Collector.Device);
        ConnectedDevice info = plugin.GetDeviceInformation();
        Assert.Equal(("MT03A Demo Device", "XXXXX/XXXX"), (info.Model, info.Serial));
    }

    [Fact]
    public void Plugin_RefusesCaptureInTheWrongStateAndEndsItOnDispose()
    {
        var plugin = new MeterPlugin();
        Assert.Null(plugin.GetDeviceInformation());
        Assert.Throws<InvalidOperationException>(() => plugin.Start(MotorPhase.PhaseUV));
        Assert.Throws<InvalidOperationException>(plugin.Stop);

        plugin.Connect();
        Assert.True(plugin.Start(MotorPhase.PhaseUV));
        Assert.Throws<InvalidOperationException>(() => plugin.Start(MotorPhase.PhaseUV));
        plugin.Dispose();
        Assert.False(plugin.Collector.IsCapturing || plugin.CanExecutePrint());
    }
}
