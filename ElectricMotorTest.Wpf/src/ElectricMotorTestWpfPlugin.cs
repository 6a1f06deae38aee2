using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using ElectricMotorTest.Properties;
using Quarovel.Wpf.Controls;
using Quarovel.Wpf.Plugins;
using Quarovel.Wpf.Toolbar;
using NLog;
using Velbebex.Development.Devices;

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
    private readonly SwitchToggleButton startTestButton;
    private readonly GeometryButton testSetupButton;
    private readonly InputBindingCollection inputBindings;
    private Type? currentSidePanelType;

    /// <summary>
    /// Initializes a new instance of the <see cref="ElectricMotorTestWpfPlugin"/> object and starts
    /// looking for the tester.
    /// </summary>
    public ElectricMotorTestWpfPlugin()
    {
        this.ui = new SlidingContentControl { AnimationsEnabled = true };

        // The toolbar: the start/stop toggle and the test setup button, both on the generated
        // commands; Enter starts or stops a test as the toggle does.
        this.startTestButton = new SwitchToggleButton { CheckedContent = Resources.ButtonRunning, UncheckedContent = Resources.ButtonStopped, Command = this.ExecuteStartTestCommand };
        this.startTestButton.Checked += this.StartTestButton_Checked;
        this.startTestButton.Unchecked += this.StartTestButton_Unchecked;
        this.testSetupButton = new GeometryButton { Content = Resources.ButtonTestSetup, Command = this.TestSetupCommand };
        this.ContextButtons = new List<object> { this.startTestButton, this.testSetupButton };
        this.inputBindings = new InputBindingCollection { new InputBinding(this.ExecuteStartTestCommand, new KeyGesture(Key.Enter)) };

        Settings.Default.PropertyChanged += this.Settings_PropertyChanged;
        this.BeginDeviceConnection();
    }

    /// <inheritdoc/>
    public override object Content => this.ui;

    /// <inheritdoc/>
    public InputBindingCollection InputBindings => this.inputBindings;

    /// <inheritdoc/>
    public override object GetPrintDocument()
    {
        // Printing needs a finished test; the device information comes with the result.
        if (this.LastResult is null)
        {
            throw new InvalidOperationException("The application is not in a state to print.");
        }

        return new PrintDocumentTemplate(this.LastResult, this.LastResult.TestDevice);
    }

    /// <inheritdoc/>
    protected override void BeginDeviceConnection(bool reconnecting = false)
    {
        DeviceConnectionControl control = new DeviceConnectionControl();
        control.DeviceFullName = "MT03A Milliohm and Motor Tester";
        control.DeviceType = "MT03A";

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

        // Start Test and Test Setup are only enabled while a TestView is shown, so their state
        // must be refreshed once the connection control takes over.
        this.ExecuteStartTestCommand.NotifyCanExecuteChanged();
        this.TestSetupCommand.NotifyCanExecuteChanged();

        // A missing or unparsable DemoMode setting leaves demo false, so the real device path is
        // used.
        if (bool.TryParse(ConfigurationManager.AppSettings["DemoMode"], out bool demo) && demo)
        {
            Logger.Debug("Initializing connection with Demo MT03A device.");
        }

        this.BeginDeviceConnection(reconnecting, demo);
    }

    /// <inheritdoc/>
    protected override void OnDeviceFound(IQuarovel device)
    {
        base.OnDeviceFound(device);

        // The device search reports from a worker thread; the views are built on the UI thread.
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The views follow the new provider; the hazardous voltage notice comes first and its
            // acceptance shows the test view.
            ViewModelProvider.SetTestProvider(this.TestProvider, threshold);
            this.TestProvider.TestStarting += this.TestProvider_TestStarting;
            this.TestProvider.TestEnded += this.TestProvider_TestEnded;
            this.ui.SlideIn(new HazardousVoltageControl(this.ShowTestView));
        });
    }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        // The settings outlive the plug-in, so their handler is taken off.
        Settings.Default.PropertyChanged -= this.Settings_PropertyChanged;
        base.Dispose(disposing);
    }

    /// <inheritdoc/>
    protected override bool CanExecuteTestSetup()
    {
        // Test setup needs the test view (a found device) and stays disabled while the start/stop
        // button is checked; unchecked or null both allow it.
        return this.ui.Content is TestView && this.startTestButton.IsChecked != true;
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
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.testSetupButton), this.ui);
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

        // With no device, starting a test triggers a reconnect instead and resets the start
        // button.
        if (this.Device is null)
        {
            this.BeginDeviceConnection(true);
            this.startTestButton.IsChecked = false;
            return;
        }

        base.ExecuteStartTest();
    }

    private void Settings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Every change made in the settings panel is saved, so the settings persist.
        Settings.Default.Save();

        // A settings change is pushed to the provider only when a provider exists; otherwise the
        // provider reads the saved settings when it is made.
        if (e.PropertyName == "MeasureTemperature")
        {
            if (this.TestProvider is not null)
            {
                this.TestProvider.MeasureTemperature = Settings.Default.MeasureTemperature;
                return;
            }
        }

        if (e.PropertyName == "EnablePreCheck")
        {
            if (this.TestProvider is not null)
            {
                this.TestProvider.PerformPreTestChecks = Settings.Default.EnablePreCheck;
            }
        }
    }

    private void ShowTestView()
    {
        this.ui.SlideIn(new TestView { DataContext = ViewModelProvider.GetElectricMotorTestViewModel() });
        this.ExecuteStartTestCommand.NotifyCanExecuteChanged();
        this.TestSetupCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Raised on the UI thread when a test starts (by the button or by Enter): the button shows
    /// the running test and the result area its progress.
    /// </summary>
    private void TestProvider_TestStarting(object? sender, TestStartingEventArgs e)
    {
        this.startTestButton.IsChecked = true;
        var progressView = new TestInProgressView();
        ((Progress<TestProgress>)e.Progress).ProgressChanged += (s, progress) => progressView.DataContext = progress;
        ((TestView)this.ui.Content).ResultArea.ReplaceContent(progressView);
    }

    /// <summary>
    /// Raised on a worker thread however the test ends: the button is released, and a test that
    /// made no result leaves its last report (canceled, connector error) shown.
    /// </summary>
    private void TestProvider_TestEnded(object? sender, EventArgs e)
    {
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            this.startTestButton.IsChecked = false;

            if (this.ui.Content is TestView view && view.ResultArea.Content is TestInProgressView progressView)
            {
                progressView.Cursor = null;
            }
        });
    }

    private void StartTestButton_Checked(object? sender, RoutedEventArgs e)
    {
        // Both toggle handlers only refresh whether test setup can run, which depends on
        // IsChecked; the refresh runs on the UI thread.
        Application.Current.Dispatcher.Invoke(this.RefreshAfterChecked);
    }

    private void RefreshAfterChecked()
    {
        this.TestSetupCommand.NotifyCanExecuteChanged();
    }

    private void StartTestButton_Unchecked(object? sender, RoutedEventArgs e)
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
