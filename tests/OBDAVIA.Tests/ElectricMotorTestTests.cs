using DRALAVEX.DeviceModel;
using ElectricMotorTest;
using ElectricMotorTest.ViewModel;
using MilliohmTester;
using MilliohmTester.ViewModel;
using Velbebex.Development.Devices;
using EmtSettings = ElectricMotorTest.Properties.Settings;

namespace OBDAVIA.Tests;

public class ElectricMotorTestTests
{
    // Hands progress on at once and in order, as a UI dispatcher does one report after another.
    private sealed class InlineContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => d(state);
    }

    // The demo device as a caller hands it in, with no current in the pre-checks listed in `dead`
    // (an unplugged lead), or lost from USB during the measurements.
    private sealed class FaultyDevice(bool lost, params RelaySetting[] dead) : QuarovelDemoDevice, IQuarovel
    {
        public new int[][] GetAdcReadings(int numberOfReadings, CancellationToken token)
        {
            int[][] rows = base.GetAdcReadings(numberOfReadings, token);
            if (dead.Contains(CurrentRelay)) foreach (int[] row in rows.Skip(1)) Array.Clear(row);
            return rows;
        }

        public new int[][] GetAdcReadings(int numberOfReadings, int passCount, double tolerance, TimeSpan timeout, CancellationToken token) =>
            lost ? throw new DeviceDisconnectedException() : base.GetAdcReadings(numberOfReadings, passCount, tolerance, timeout, token);
    }

    // What the WPF plug-in (002) supplies: content, a print document refused without a result,
    // starting allowed, and demo mode; Fast() only keeps demo readings few.
    private sealed class Plugin : ElectricMotorTestPlugin
    {
        public Plugin() => BeginDeviceConnection();
        public override object? Content => null;
        public override object GetPrintDocument() => LastResult ?? throw new InvalidOperationException("The application is not in a state to print.");
        protected override bool CanExecuteStartTest() => true;
        protected override void BeginDeviceConnection(bool reconnecting = false) => BeginDeviceConnection(reconnecting, true);
        public void Fast() => (TestProvider.InductancePassCount, TestProvider.NumberOfReadings) = (1, 1);
    }

    // As the plug-in sets a provider up; one reading a measurement, and a pre-check that gives up after one.
    private static AsyncTestProvider Provider(IQuarovel device)
    {
        var provider = new AsyncTestProvider { Device = device, InductancePassCount = 1, NumberOfReadings = 1, InductanceWaitTimeout = 0 };
        provider.Conductor = provider.GetConductor(DeviceMode.CurrentTest);
        return provider;
    }

    private static async Task<(List<TestProgress> Progress, TestResult? Result, Exception? Error)> Run(AsyncTestProvider provider, Func<TestProgress, bool>? cancelAt = null)
    {
        var progress = new List<TestProgress>();
        using var cts = new CancellationTokenSource();
        provider.TestStarting += (_, e) => ((Progress<TestProgress>)e.Progress).ProgressChanged += (_, p) =>
        {
            progress.Add(p);
            if (cancelAt?.Invoke(p) == true) cts.Cancel();
        };
        SynchronizationContext? previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new InlineContext());
        Task<TestResult> task;
        try { task = provider.StartAsync(cts.Token); }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }
        try { return (progress, await task, null); }
        catch (Exception e) { return (progress, null, e); }
    }

    [Fact]
    public async Task Test_RunsEveryStepInOrderAndTheResultFollowsTheDemoReadings()
    {
        AsyncTestProvider provider = Provider(new QuarovelDemoDevice());
        var view = new TestViewModel(provider, 2000.0);
        int ended = 0;
        bool running = false;
        provider.TestEnded += (_, _) => ended++;
        provider.TestStarting += (_, e) => ((Progress<TestProgress>)e.Progress).ProgressChanged += (_, _) => running |= provider.IsRunning;

        (List<TestProgress> progress, TestResult? result, Exception? error) = await Run(provider);

        Assert.Null(error);
        Assert.Equal(new[] { TestType.UV_ConnectionCheck, TestType.VW_ConnectionCheck, TestType.WU_ConnectionCheck, TestType.Temperature, TestType.UV, TestType.VU, TestType.VW, TestType.WV, TestType.WU, TestType.UW, TestType.Complete },
            progress.Select(p => p.NextTest));
        Assert.Equal(1.0, progress[^1].PercentageComplete, 9);
        Assert.True(running);
        Assert.Equal((1, false), (ended, provider.IsRunning));

        // The demo reads the pairs UV, VW, WU as 1.512, 1.505, 1.498 ohm at 275.5 degC; windings are copper.
        Conductor copper = ConductorManager.Current.Default;
        Assert.Equal(1512, result!.MeasuredUV, 0.5);
        Assert.Equal(1505, result.MeasuredVW, 0.5);
        Assert.Equal(1498, result.MeasuredWU, 0.5);
        Assert.Equal((275.5, copper.ReferenceTemperature), (result.MeasuredTemperature, result.ReferenceTemperature));
        Assert.Equal(copper.GetTemperatureAdjustedResistance(result.MeasuredUV, 275.5), result.CompensatedUV, 9);
        Assert.Equal(copper.GetTemperatureAdjustedResistance(result.MeasuredWU, 275.5), result.CompensatedWU, 9);
        Assert.Equal(7 / 1508.5 * 100, result.DeviancePercentageUVVW, 0.1);
        Assert.Equal(7 / 1501.5 * 100, result.DeviancePercentageVWWU, 0.1);
        Assert.Equal(14 / 1505.0 * 100, result.MaxPercentDeviance, 0.1);
        Assert.Equal(14, result.MaxDeviance, 0.5);
        Assert.Equal(copper.GetTemperatureAdjustedResistance(result.MaxDeviance, 275.5), result.CompensatedMaxDeviance, 9);

        Assert.Same(result, view.LastTestResults);
        Assert.Equal((result.MeasuredUV, result.CompensatedUV), (view.UVMeasurement.Value, view.UVMeasurement.SecondaryValue));
        Assert.Equal((result.MeasuredVW, result.CompensatedVW), (view.VWMeasurement.Value, view.VWMeasurement.SecondaryValue));
        Assert.Equal((result.MeasuredWU, result.CompensatedWU), (view.WUMeasurement.Value, view.WUMeasurement.SecondaryValue));
        Assert.Equal((275.5, copper.ReferenceTemperature), (view.TempMeasurement!.Value, view.TempMeasurement.SecondaryValue));
    }

    [Fact]
    public async Task Test_CancelledDuringAMeasurement_ReportsCanceledEndsAndMakesNoResult()
    {
        AsyncTestProvider provider = Provider(new QuarovelDemoDevice());
        var view = new TestViewModel(provider, 2000.0);
        int ended = 0;
        provider.TestEnded += (_, _) => ended++;

        (List<TestProgress> progress, TestResult? result, Exception? error) = await Run(provider, p => p.TestCompleted == TestType.UV);

        Assert.IsAssignableFrom<OperationCanceledException>(error);
        Assert.Equal((true, "Test Canceled"), (progress[^1].Error, progress[^1].ErrorMessage));
        Assert.Equal((1, false), (ended, provider.IsRunning));
        Assert.Null(view.LastTestResults);
    }

    [Fact]
    public async Task Test_PreCheckFailure_ReportsTheFailingConnectorAndMakesNoResult()
    {
        // Lead U unplugged: the checks with V disconnected (pair UW) and with W disconnected (pair UV) read nothing.
        AsyncTestProvider provider = Provider(new FaultyDevice(false, RelaySetting.DisconnectPhaseV, RelaySetting.DisconnectPhaseW));
        var view = new TestViewModel(provider, 2000.0);

        (List<TestProgress> progress, _, Exception? error) = await Run(provider);

        Assert.Null(error);
        Assert.Equal((true, TestProvider.ErrorChannel.VW_Connector), (progress[^1].Error, progress[^1].ErrorChannels));
        Assert.Contains("VW connectors", progress[^1].ErrorMessage);
        Assert.DoesNotContain(progress, p => p.NextTest == TestType.Temperature);
        Assert.Null(view.LastTestResults);
    }

    [Fact]
    public async Task Test_WithTemperatureOff_CompensatesToTheConductorsReference()
    {
        AsyncTestProvider provider = Provider(new QuarovelDemoDevice());
        provider.MeasureTemperature = false;
        provider.PerformPreTestChecks = false;

        (List<TestProgress> progress, TestResult? result, _) = await Run(provider);

        Assert.DoesNotContain(progress, p => p.TestCompleted == TestType.Temperature);
        Assert.Equal(provider.Conductor.ReferenceTemperature, result!.MeasuredTemperature);
        Assert.Equal((result.MeasuredUV, result.MeasuredVW, result.MeasuredWU), (result.CompensatedUV, result.CompensatedVW, result.CompensatedWU));
    }

    [Fact]
    public void Plugin_InDemoModeConnectsTheDemoDeviceAndPrintsOnlyOnceAResultExists()
    {
        var plugin = new Plugin();
        var device = plugin.GetDeviceInformation()!;
        Assert.Equal(("MT03A Demo Device", "XXXXX/XXXX"), (device.Model, device.Serial));
        Assert.True(plugin.TestSetupCommand.CanExecute(null));
        int notified = 0;
        plugin.RegisterNotifyCanExecutePrintChanged(() => Interlocked.Increment(ref notified));
        Assert.False(plugin.CanExecutePrint());

        plugin.Fast();
        plugin.ExecuteStartTestCommand.Execute(null);
        Assert.False(plugin.TestSetupCommand.CanExecute(null));
        Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref notified) == 2, 10000));
        Assert.True(plugin.CanExecutePrint());
    }

    // A connector is flagged only when both of its checks fail.
    [Theory]
    [InlineData(TestProvider.ErrorChannel.None, RelaySetting.DisconnectPhaseV)]
    public async Task PreCheck_FlagsOnlyConnectorsWhoseChecksBothFail(TestProvider.ErrorChannel expected, params RelaySetting[] dead)
    {
        (List<TestProgress> progress, _, _) = await Run(Provider(new FaultyDevice(false, dead)), p => p.NextTest == TestType.Temperature);
        Assert.Equal(expected, progress.Aggregate(TestProvider.ErrorChannel.None, (flags, p) => flags | p.ErrorChannels));
    }

    [Fact]
    public async Task Test_LostDevice_ReportsTheLostConnectionAndRethrows()
    {
        AsyncTestProvider provider = Provider(new FaultyDevice(true));
        int ended = 0;
        provider.TestEnded += (_, _) => ended++;

        (List<TestProgress> progress, _, Exception? error) = await Run(provider);

        Assert.IsType<DeviceDisconnectedException>(error);
        Assert.Equal("Lost Device Connection.", progress[^1].ErrorMessage);
        Assert.Equal((1, false), (ended, provider.IsRunning));
    }

    // Switching temperature on or off clears readings that are all within limits, and keeps them otherwise.
    [Fact]
    public async Task ViewModel_TemperatureSwitchClearsOnlyReadingsWithinLimits()
    {
        AsyncTestProvider provider = Provider(new QuarovelDemoDevice());
        provider.PerformPreTestChecks = false;
        var within = new TestViewModel(provider, 2000.0);
        var over = new TestViewModel(provider, 100.0);
        await Run(provider);
        try
        {
            EmtSettings.Default.MeasureTemperature = false;
            Assert.Equal((true, true, null), (within.UVMeasurement.IsEmpty, within.WUMeasurement.IsEmpty, within.TempMeasurement));
            Assert.Equal((LimitError.Limits, false), (over.UVMeasurement.OutOfLimitsError, over.TempMeasurement is null));
        }
        finally
        {
            EmtSettings.Default.MeasureTemperature = true;
        }
    }

    // The conductor chosen in the settings panel is the one the next test compensates with; none chosen
    // (a removed custom conductor) stores the default.
    [Fact]
    public void ViewModel_ConductorChosenInSettingsIsTheNextTestsAndNoneFallsBackToTheDefault()
    {
        AsyncTestProvider provider = Provider(new QuarovelDemoDevice());
        var view = new TestViewModel(provider, 2000.0);
        try
        {
            view.UpdateSelectedConductor(Conductor.Aluminum);
            Assert.Equal((Conductor.Aluminum, Conductor.Aluminum), (view.SelectedConductor(), provider.GetConductor(DeviceMode.CurrentTest)));
        }
        finally
        {
            view.UpdateSelectedConductor(null);
        }

        Assert.Equal(ConductorManager.Current.Default, view.SelectedConductor());
    }
}
