using DRALAVEX.DeviceModel;
using MilliohmTester;
using MilliohmTester.ViewModel;
using Velbebex.Development.Devices;

namespace OBDAVIA.Tests;

public class MilliohmTesterTests
{
    // A fresh manager reads the embedded list and the saved custom file again, as at the next start.
    private static ConductorManager Reload() => (ConductorManager)Activator.CreateInstance(typeof(ConductorManager), nonPublic: true)!;

    private static bool Eventually(Func<ConductorManager, bool> check) =>
        SpinWait.SpinUntil(() => { try { return check(Reload()); } catch (Exception) { return false; } }, 5000);

    [Fact]
    public void Conductors_BuiltInsLoadAndTheEditorsCustomConductorIsSavedAndRemoved()
    {
        // LocalApplicationData on Linux.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        ConductorManager manager = ConductorManager.Current;
        Assert.Equal(26, manager.Conductors.Count(c => !c.IsCustom));
        Assert.DoesNotContain(manager.Conductors, c => c.Name.StartsWith("Conductor"));
        Assert.Equal(("Copper", "Aluminum"), (manager.Default.Name, Conductor.Aluminum.Name));

        // Through the conductor editor (008): a named conductor from the values of the chosen one.
        var editor = new ConductorEditorViewModel { SelectedConductor = manager.Default };
        Assert.False(editor.AddConductorCommand.CanExecute(null));
        editor.Name = "Test alloy";
        editor.AddConductorCommand.Execute(null);
        Conductor custom = editor.SelectedConductor;
        Assert.Equal(("Test alloy", 0.00404, 20.0, true), (custom.Name, custom.Coefficient, custom.ReferenceTemperature, custom.IsCustom));
        Assert.Contains(custom, editor.Conductors);
        Assert.True(Eventually(m => custom.Equals(m.Get(custom.Id))));
        Assert.True(editor.RemoveConductor());
        Assert.True(Eventually(m => m.Get(custom.Id) is null));
    }

    [Fact]
    public void Conductor_CompensatesResistanceToItsReferenceTemperature()
    {
        Conductor copper = ConductorManager.Current.Default;
        Assert.Equal(0.1 / (1 + 0.00404 * 25), copper.GetTemperatureAdjustedResistance(0.1, 45), 12);
    }

    [Fact]
    public async Task DemoDevice_ReadsEachPhasePairAgainstTheReferenceAndPolls()
    {
        using var device = new QuarovelDemoDevice();
        device.Open();
        Assert.Equal(DeviceStates.Open, device.State);
        var ohms = new List<double>();
        foreach (MotorPhase phase in new[] { MotorPhase.PhaseUV, MotorPhase.PhaseWU, MotorPhase.PhaseVW })
        {
            device.SetRelays(phase.AsRelaySetting());
            int[][] rows = device.GetAdcReadings(1);
            Assert.Equal(5, rows.Length);
            Assert.All(rows, row => Assert.Single(row));
            // Only the connected pair reads a resistance; the other pairs read noise.
            Assert.All(new[] { 1, 2, 3 }.Where(i => i != phase.PhaseAdcIndex()), i => Assert.InRange(rows[i][0], -100, 100));
            ohms.Add(Math.Round(AdcHelper.ToOhms(rows[phase.PhaseAdcIndex()], rows[0]), 3));
        }
        Assert.All(ohms, o => Assert.InRange(o, 0.1, 10));
        Assert.Equal(3, ohms.Distinct().Count());

        using var cts = new CancellationTokenSource();
        int calls = 0;
        Task polling = device.PollAdcReadings(1, 10, (data, temperature) =>
        {
            Assert.Equal(5, data.Length);
            if (Interlocked.Increment(ref calls) == 3) cts.Cancel();
        }, 1, 0.2, TimeSpan.FromSeconds(1), cts.Token);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => polling);
        Assert.Equal(3, calls);
    }

    [Fact]
    public void AdcHelper_ConvertsCountsToOhms()
    {
        Assert.Equal(1.5, AdcHelper.ToOhms(new[] { 3, 6 }, new[] { 3, 3 }));
    }

    [Fact]
    public async Task MT03A_FindDevices_KeepsSearchingUntilCancelled()
    {
        // No board (and no WinUSB) here: every pass finds nothing, so only cancelling ends it.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1.5));
        IQuarovel found = null;
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => MT03A.FindDevices(d => found = d, cts.Token));
        Assert.Null(found);
    }

    [Fact]
    public void MeasurementItem_FlagsLimitsAndMissingReadings()
    {
        var item = new MeasurementItemViewModel(MotorPhase.PhaseUV, 10);
        Assert.True(item.IsEmpty);
        item.Value = 10.5;
        Assert.Equal((false, true, LimitError.Limits), (item.IsEmpty, item.OutOfLimits, item.OutOfLimitsError));
        item.Value = 10;
        Assert.Equal((false, LimitError.None), (item.OutOfLimits, item.OutOfLimitsError));
        item.Value = double.NaN;
        Assert.Equal((true, LimitError.NoConductor), (item.OutOfLimits, item.OutOfLimitsError));

        // The parameterless item has no phase: never checked against a limit.
        var plain = new MeasurementItemViewModel { Value = 1e9 };
        Assert.Equal(LimitError.None, plain.OutOfLimitsError);
        plain.Value = double.NaN;
        Assert.Equal(LimitError.BeyondResolution, plain.OutOfLimitsError);
    }

    [Fact]
    public void PhaseMapping_EachDirectionHasItsRelayAndPairsShareTheirAdcRow()
    {
        foreach (MotorPhase phase in Enum.GetValues<MotorPhase>())
        {
            Assert.Equal(phase, phase.AsRelaySetting().AsMotorPhase());
            Assert.Equal(phase.DividendIndex(), phase.PhaseAdcIndex());
        }
        Assert.Equal(6, Enum.GetValues<MotorPhase>().Select(p => p.AsRelaySetting()).Distinct().Count(s => s != RelaySetting.ReferenceResistor));
        Assert.Equal(MotorPhase.PhaseWU.PhaseAdcIndex(), MotorPhase.PhaseUW.PhaseAdcIndex());
        Assert.Equal(RelaySetting.ReferenceResistor, MotorPhase.None.AsRelaySetting());
        Assert.Equal(MotorPhase.None, RelaySetting.DisconnectPhaseU.AsMotorPhase());
        Assert.Equal("V-W", MotorPhase.PhaseVW.GetPhaseName());
    }

    [Fact]
    public void ConductorRules_UnknownIdsBuiltInsAndUnknownTemperature()
    {
        ConductorManager manager = ConductorManager.Current;
        Assert.Null(manager.Get(Guid.NewGuid()));
        Assert.Same(manager.Default, manager.GetOrDefault(Guid.NewGuid()));
        Assert.False(manager.RemoveCustomConductor(Conductor.Aluminum));
        Assert.Contains(Conductor.Aluminum, manager.Conductors);
        Assert.True(double.IsNaN(manager.Default.GetTemperatureAdjustedResistance(0.1, double.NaN)));
        Assert.Throws<InvalidOperationException>(() => AdcHelper.ToOhms(Array.Empty<int>(), new[] { 1 }));
    }

    [Fact]
    public void DemoDevice_CancelledReadingStopsWithinOneReading()
    {
        var device = new QuarovelDemoDevice();
        using var cts = new CancellationTokenSource();
        cts.Cancel();
        var watch = System.Diagnostics.Stopwatch.StartNew();
        Assert.ThrowsAny<OperationCanceledException>(() => device.GetAdcReadings(20, 1, 0.2, TimeSpan.FromSeconds(1), cts.Token));
        Assert.True(watch.ElapsedMilliseconds < 1000);
    }
}
