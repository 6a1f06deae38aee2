using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using ElectricMotorTest.Properties;
using Quarovel.Wpf.Controls;
using Quarovel.Wpf.Plugins;
using Quarovel.Wpf.Toolbar;
using NLog;

namespace ElectricMotorTest.Wpf;

/// <summary>
/// Contains details for the Electric Motor Test plugin when running within
/// a WPF application.
/// </summary>
public class ElectricMotorTestWpfPlugin : ElectricMotorTestPlugin, IQuarovelWpfPlugin
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private const double threshold = 2000.0;

    private readonly SlidingContentControl ui;
    private readonly SwitchToggleButton measureTemperatureButton;
    private readonly GeometryButton printButton;
    private readonly InputBindingCollection inputBindings;
    private Type? currentSidePanelType;

    /// <inheritdoc/>
    public override object Content => this.ui;

    /// <inheritdoc/>
    public InputBindingCollection InputBindings => this.inputBindings;

    /// <inheritdoc/>
    public override object GetPrintDocument()
    {
        // Printing needs a finished test; DeviceInformation is assumed to be set whenever
        // TestResult is, so only TestResult is checked.
        if (this.TestResult is null)
        {
            throw new InvalidOperationException("The application is not in a state to print.");
        }

        return new PrintDocumentTemplate(this.TestResult, this.DeviceInformation!);
    }

    /// <inheritdoc/>
    protected override void BeginDeviceConnection(bool reconnecting = false)
    {
        DeviceConnectionControl control = new DeviceConnectionControl();
        control.Name = "MT03A Milliohm and Motor Tester";
        control.ShortName = "MT03A";

        // On reconnect the existing content is replaced through ReplaceContent, while on first
        // connection the content is assigned directly.
        if (reconnecting)
        {
            this.ui.ReplaceContent(control);
        }
        else
        {
            this.ui.Content = control;
        }

        // Start Test is only enabled while a TestView is shown, so its state must be refreshed
        // once the connection control takes over.
        this.StartTestCommand.NotifyCanExecuteChanged();

        // A missing or unparsable DemoMode setting leaves demo false, so the real device path is
        // used.
        if (bool.TryParse(ConfigurationManager.AppSettings["DemoMode"], out bool demo) && demo)
        {
            Logger.Debug("Initializing connection with Demo MT03A device.");
        }

        this.ListenForDeviceResponses(reconnecting, demo);
    }

    /// <inheritdoc/>
    protected override bool CanExecuteTestSetup()
    {
        // Test setup stays disabled while the temperature button is checked; unchecked or null
        // both allow it.
        return this.measureTemperatureButton.IsChecked != true;
    }

    /// <inheritdoc/>
    protected override void TestSetup()
    {
        // The command toggles the panel: a second call while the settings panel is open closes it.
        base.TestSetup();

        if (this.currentSidePanelType == typeof(TestSettingsView))
        {
            this.ShowSidePanel(null);
            this.currentSidePanelType = null;
            return;
        }

        this.currentSidePanelType = typeof(TestSettingsView);
        // Focus moves to the main content before the panel opens; the panel gets a callback that
        // clears the tracked type when it closes itself.
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.printButton), this.ui);
        this.ShowSidePanel(new TestSettingsView(this.UpdateSidePanelType));
    }

    /// <inheritdoc />
    protected override bool CanExecuteStartTest()
    {
        if (this.ui.Content != null)
        {
            return this.ui.Content.GetType() == typeof(TestView);
        }

        return false;
    }

    /// <inheritdoc/>
    protected override void ExecuteStartTest()
    {
        // Starting a test always closes an open settings panel first.
        if (this.currentSidePanelType == typeof(TestSettingsView))
        {
            this.ShowSidePanel(null);
            this.currentSidePanelType = null;
        }

        // With no device, starting a test triggers a reconnect instead and resets the temperature
        // button.
        if (this.Device is null)
        {
            this.BeginDeviceConnection(true);
            this.measureTemperatureButton.IsChecked = false;
            return;
        }

        base.ExecuteStartTest();
    }

    private void Descriptor_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A settings change is pushed to the provider only when a provider exists; otherwise it is
        // dropped.
        if (e.PropertyName == "MeasureTemperature")
        {
            AsyncTestProvider? provider = this.TestProvider;

            if (provider is not null)
            {
                this.TestProvider.MeasureTemperature = Settings.Default.MeasureTemperature;
                return;
            }
        }

        if (e.PropertyName == "EnablePreCheck")
        {
            if (this.TestProvider is not null)
            {
                this.TestProvider.EnablePreCheck = Settings.Default.EnablePreCheck;
            }
        }
    }

    private void MeasureTemperatureButton_Checked(object? sender, RoutedEventArgs e)
    {
        // Both toggle handlers only refresh whether test setup can run, which depends on
        // IsChecked; the refresh runs on the UI thread.
        Application.Current.Dispatcher.Invoke(this.RefreshAfterChecked);
    }

    private void RefreshAfterChecked()
    {
        this.TestSetupCommand.NotifyCanExecuteChanged();
    }

    private void MeasureTemperatureButton_Unchecked(object? sender, RoutedEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(this.RefreshAfterUnchecked);
    }

    private void RefreshAfterUnchecked()
    {
        this.TestSetupCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Called by the settings panel, so a later setup call reopens the panel instead of closing a
    /// panel that is already gone.
    /// </summary>
    private void UpdateSidePanelType()
    {
        if (this.currentSidePanelType == typeof(TestSettingsView))
        {
            this.currentSidePanelType = null;
        }
    }
}
