using ElectricMotorTest.Properties;
using ElectricMotorTest.ViewModel;

namespace ElectricMotorTest.Wpf;

/// <summary>
/// Hands the views their view models: the test view model follows the test provider of the device
/// found last; the settings panel edits the plug-in's settings.
/// </summary>
internal static class ViewModelProvider
{
    private static TestViewModel? testViewModel;

    /// <summary>
    /// Makes the test view model for the provider of a newly found device.
    /// </summary>
    /// <param name="provider">The provider whose tests the view model follows.</param>
    /// <param name="maxSpec">The upper limit of a winding's resistance in milliohm.</param>
    public static void SetTestProvider(ITestProvider provider, double maxSpec)
    {
        testViewModel = new TestViewModel(provider, maxSpec);
    }

    /// <summary>
    /// Gets the test view model of the device found last.
    /// </summary>
    public static TestViewModel GetElectricMotorTestViewModel() => testViewModel!;

    /// <summary>
    /// Gets what the settings panel binds to: the plug-in's settings.
    /// </summary>
    public static Settings GetTestSettingsViewModel() => Settings.Default;
}
