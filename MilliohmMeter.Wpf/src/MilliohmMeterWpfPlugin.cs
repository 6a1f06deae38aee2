/*
 * Provides the WPF front end of the milliohm meter plugin. The constructor builds the toolbar
 * controls (a start/stop switch, a channel selector and resistance and temperature range
 * selectors), binds each to a generated command, and starts device connection last, once
 * everything is wired. Until the base class reports a device, the content shows a connection
 * control; OnDeviceFound then subscribes to the collector's stop event and slides in the
 * measurement view on the UI thread, reusing the toolbar selectors. The settings commands share
 * activeSettingsView to know which side panel is open. Settings changes are pushed back into the
 * range selectors and the collector's conductor.
 */
using CommunityToolkit.Mvvm.Input;
using Quarovel;
using Quarovel.Wpf;
using Quarovel.Wpf.Controls;
using Quarovel.Wpf.Plugins;
using Quarovel.Wpf.Toolbar;
using MilliohmMeter.Properties;
using MilliohmMeter.Wpf.View;
using MilliohmTester;
using Velbebex.Development.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MilliohmMeter.Wpf
{
    /// <exclude />
    public partial class MilliohmMeterWpfPlugin : MilliohmMeterPlugin, IQuarovelWpfPlugin
    {
        #region Static Members

        /// <summary>
        /// One limit shared by the resistance maximum, the temperature range in both directions and
        /// the measurement view's constructor.
        /// </summary>
        private const double DefaultLimit = 2000.0;

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region Public Members

        #region General

        /// <inheritdoc />
        public override object Content => contentControl;

        /// <inheritdoc />
        public InputBindingCollection InputBindings => inputBindings;

        /// <inheritdoc />
        public override object GetPrintDocument()
        {
            // Walks from the content control to the view's "Chart" element, so it relies on the
            // measurement view already being shown; print becomes executable only after
            // OnDeviceFound slides that view in.
            LiveChartsView chartView = (LiveChartsView)((ContentControl)((MilliohmMeterView)contentControl.Content).FindName("Chart")).Content;
            return new ImagePrintDocument(chartView.CaptureImage());
        }

        #endregion

        #region Start/Stop Command

        /// <summary>
        /// The toolkit generates ExecuteStartStopCommand from this method, which the constructor
        /// binds to both the switch and the Enter key.
        /// </summary>
        [RelayCommand()]
        private void ExecuteStartStop()
        {
            // DataCollector is only available after a device has been found, so pressing start on
            // the connection screen ends here.
            if (DataCollector == null)
                throw new Exception("Application is not in a state to start collecting.");

            // A second press while collecting stops collection; the button state and
            // IsConfigurable are reset by OnDataCaptureStopped, not on this path.
            if (DataCollector.IsCapturing)
            {
                StopCapture();
                return;
            }

            // StartCapture returns false when the device is lost during start: the button is
            // unchecked and the toolbar stays configurable. On true, capture is running and the
            // controls are locked below.
            if (!StartCapture(((Channel)channels.CurrentItem).Phase))
            {
                startStopButton.IsChecked = false;
                return;
            }

            // Set explicitly because the Enter key binding runs this command without touching the
            // button itself.
            startStopButton.IsChecked = true;

            // Chained assignment turns animations on for all four toolbar controls in one
            // statement.
            startStopButton.AnimationsEnabled =
            channelSelector.AnimationsEnabled =
            resistanceRangeSelector.AnimationsEnabled =
            temperatureRangeSelector.AnimationsEnabled = true;

            IsConfigurable = false;
        }

        #endregion

        #region Settings Commands

        /// <summary>
        /// Each settings command toggles its own panel: a second press on the same selector closes
        /// it, while a press on another selector replaces the open panel with that selector's
        /// panel.
        /// </summary>
        [RelayCommand()]
        private void ShowChannelSettingsView()
        {
            if (activeSettingsView == typeof(ChannelSettingsView))
            {
                ShowSidePanel(null);
                activeSettingsView = null;
            }
            else
            {
                // Recorded before the new panel is shown, so the previous panel's close callback
                // finds a different type and leaves this value alone.
                activeSettingsView = typeof(ChannelSettingsView);

                ShowSidePanel(new ChannelSettingsView(channelSelector.Items, OnChannelSettingsViewClosed));
            }

            // Returns keyboard focus to the content within the selector's focus scope, so the
            // Enter binding keeps reaching start/stop.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(channelSelector), contentControl);
        }

        /// <summary>
        /// Opens the resistance panel, or closes it when it is open.
        /// </summary>
        [RelayCommand()]
        private void ShowResistanceSettingsView()
        {
            if (activeSettingsView == typeof(ResistanceSettingsView))
            {
                ShowSidePanel(null);
                activeSettingsView = null;
            }
            else
            {
                activeSettingsView = typeof(ResistanceSettingsView);

                ShowSidePanel(new ResistanceSettingsView(OnResistanceSettingsViewClosed));
            }

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(resistanceRangeSelector), contentControl);
        }

        /// <summary>
        /// Opens the temperature panel, or closes it when it is open.
        /// </summary>
        [RelayCommand()]
        private void ShowTemperatureSettingsView()
        {
            if (activeSettingsView == typeof(TemperatureSettingsView))
            {
                ShowSidePanel(null);
                activeSettingsView = null;
            }
            else
            {
                activeSettingsView = typeof(TemperatureSettingsView);

                ShowSidePanel(new TemperatureSettingsView(OnTemperatureSettingsViewClosed));
            }

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(temperatureRangeSelector), contentControl);
        }

        #endregion

        #endregion

        #region Private Members

        #region General

        /// <summary>
        /// Hosts the connection control first and the measurement view later; it is also the
        /// dispatcher owner used to reach the UI thread.
        /// </summary>
        private readonly SlidingContentControl contentControl;
        private readonly SwitchToggleButton startStopButton;
        private readonly SelectorSpinBox channelSelector;
        private readonly RangeSpinBox resistanceRangeSelector;
        private readonly RangeSpinBox temperatureRangeSelector;
        /// <summary>
        /// Default view over the six-channel array; its current item decides the phase used by
        /// StartCapture and CurrentPhase.
        /// </summary>
        private readonly ICollectionView channels;
        private readonly InputBindingCollection inputBindings;

        /// <summary>
        /// Whether the toolbar is in its setup state: true until a capture starts, and again once it stops.
        /// </summary>
        private bool IsConfigurable { get; set; }

        /// <summary>
        /// The cast assumes a current item exists; the default view starts on the first channel,
        /// and the array is never empty.
        /// </summary>
        private void OnChannelCurrentChanged(object sender, EventArgs e) => CurrentPhase = ((Channel)channels.CurrentItem).Phase;

        /// <summary>
        /// Runs on the collector's thread while StopCapture waits for it, so the toolbar is reset
        /// later on the UI thread. A Configuration stop is a channel change: the capture starts
        /// again at once, so the button stays on.
        /// </summary>
        private void OnDataCaptureStopped(object sender, DataCaptureStoppedEventArgs e)
        {
            if (e.Reason == StopReason.Configuration)
                return;

            contentControl.Dispatcher.BeginInvoke(() =>
            {
                startStopButton.IsChecked = false;
                IsConfigurable = true;
            });
        }

        /// <summary>
        /// Reacts only to three property names; any other setting change passes through without
        /// effect.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WindingConductor")
            {
                // A name that the conductor manager cannot resolve yields null, which leaves the
                // collector unchanged, though the settings are still saved.
                Conductor conductor = ConductorManager.Current.Get(Settings.Default.WindingConductor);

                // Replaces the conductor only when a collector exists and already holds one.
                if (DataCollector != null && DataCollector.Conductor != null && conductor != null)
                    DataCollector.Conductor = conductor;
                Settings.Default.Save();
            }

            if (e.PropertyName == "ResistanceRangeMode")
            {
                // The selector mirrors the stored mode: Auto turns auto-range on, and the range
                // shown is the mode's ceiling range.
                resistanceRangeSelector.IsAutoRange = Settings.Default.ResistanceRangeMode == RangeMode.Auto;
                resistanceRangeSelector.Range = Settings.Default.ResistanceRangeMode.ToCeilingRange();
            }

            if (e.PropertyName == "TemperatureRangeMode")
            {
                temperatureRangeSelector.IsAutoRange = Settings.Default.TemperatureRangeMode == RangeMode.Auto;
                temperatureRangeSelector.Range = Settings.Default.TemperatureRangeMode.ToCeilingRange();
            }
        }

        /// <summary>
        /// Null when no side panel is open, otherwise the type of the panel that is open.
        /// </summary>
        private Type? activeSettingsView = null;

        /// <summary>
        /// The type check keeps a panel closing after being replaced from clearing the newer
        /// panel's record; the selector is reactivated either way.
        /// </summary>
        private void OnChannelSettingsViewClosed()
        {
            if (activeSettingsView == typeof(ChannelSettingsView))
                activeSettingsView = null;

            channelSelector.IsActive = true;
        }

        private void OnResistanceSettingsViewClosed()
        {
            if (activeSettingsView == typeof(ResistanceSettingsView))
                activeSettingsView = null;

            resistanceRangeSelector.IsActive = true;
        }

        private void OnTemperatureSettingsViewClosed()
        {
            if (activeSettingsView == typeof(TemperatureSettingsView))
                activeSettingsView = null;

            temperatureRangeSelector.IsActive = true;
        }

        #endregion

        /// <summary>
        /// Fields are built first, then commands and bindings, then event handlers, and
        /// BeginDeviceConnection runs last so a found device sees a fully wired toolbar.
        /// </summary>
        public MilliohmMeterWpfPlugin()
        {
            contentControl = new() { TransitionSpeed = (double)Application.Current.FindResource("TransitionSpeed.Normal"), AnimationsEnabled = true };
            startStopButton = new() { AnimationsEnabled = true, CheckedContent = new Image { Source = MilliohmMeter.Resources.Images.Start_Stop_000_small }, UncheckedContent = new Image { Source = MilliohmMeter.Resources.Images.Start_Stop_100_small } };
            // IsSynchronizedWithCurrentItem keeps the selector's item and the collection's current
            // item together, so the selector shows the channel the settings view or its arrows chose.
            channelSelector = new() { AnimationsEnabled = true, Icon = MilliohmMeter.Resources.Images.Channel_small, HorizontalAlignment = HorizontalAlignment.Left, IsSynchronizedWithCurrentItem = true, DisplayMemberPath = "Name" };
            // Minimum and Maximum are the spec limits the chart flags readings beyond: DefaultLimit
            // either way, as nothing sets tighter ones.
            resistanceRangeSelector = new() { AnimationsEnabled = true, RangeSource = ResistanceRanges.All, Range = Settings.Default.ResistanceRangeMode.ToCeilingRange(), IsAutoRange = Settings.Default.ResistanceRangeMode == RangeMode.Auto, Header = "", DisplayUnits = "", Icon = MilliohmMeter.Resources.Images.Resistance_small, HighlightsSelectedRange = false, Maximum = DefaultLimit };
            temperatureRangeSelector = new() { AnimationsEnabled = true, RangeSource = TemperatureRanges.All, Range = Settings.Default.TemperatureRangeMode.ToCeilingRange(), IsAutoRange = Settings.Default.TemperatureRangeMode == RangeMode.Auto, HighlightsSelectedRange = false, Header = "", Minimum = -DefaultLimit, Maximum = DefaultLimit };
            // The array order sets the order of channels in the selector and which phase starts as
            // current: V1 (PhaseVW). 1 is each terminal's forward pair, 2 its reverse pair.
            channels = CollectionViewSource.GetDefaultView(new Channel[]
            {
                new() {Phase = MotorPhase.PhaseVW},
                new() {Phase = MotorPhase.PhaseVU},
                new() {Phase = MotorPhase.PhaseWU},
                new () {Phase = MotorPhase.PhaseWV},
                new () {Phase = MotorPhase.PhaseUV},
                new () {Phase = MotorPhase.PhaseUW}
            });
            inputBindings = new();
            // Collected in display order: start/stop, channel, resistance, then temperature.
            List<object> contextButtons = new();

            // The generated commands come from the [RelayCommand] methods above.
            startStopButton.Command = ExecuteStartStopCommand;
            contextButtons.Add(startStopButton);

            InputBindings.Add(new InputBinding(ExecuteStartStopCommand, new KeyGesture(Key.Enter)));

            // The selector lists the channels view directly, so moving its current item raises
            // CurrentChanged and updates CurrentPhase.
            channelSelector.ItemsSource = channels;
            channelSelector.Command = ShowChannelSettingsViewCommand;
            contextButtons.Add(channelSelector);
            resistanceRangeSelector.Command = ShowResistanceSettingsViewCommand;
            contextButtons.Add(resistanceRangeSelector);

            MeasurementUnits units = (MeasurementUnits)Application.Current.Properties["MeasurementUnits"];
            // The chart reads its units from the settings.
            Settings.Default.MeasurementUnits = units;

            // The two unit systems differ here only in the temperature icon.
            if (units == MeasurementUnits.Metric)
            {
                temperatureRangeSelector.Icon = MilliohmMeter.Resources.Images.Temperature_001_small;
                temperatureRangeSelector.DisplayUnits = "";
                temperatureRangeSelector.UnitsFormat = "";
                temperatureRangeSelector.UnitsSuffix = "";
            }
            else
            {
                temperatureRangeSelector.Icon = MilliohmMeter.Resources.Images.Temperature_003_small;
                temperatureRangeSelector.DisplayUnits = "";
                temperatureRangeSelector.UnitsFormat = "";
                temperatureRangeSelector.UnitsSuffix = "";
            }

            temperatureRangeSelector.Command = ShowTemperatureSettingsViewCommand;
            contextButtons.Add(temperatureRangeSelector);

            ContextButtons = contextButtons;

            // Subscribed after the initial values are set, so construction itself triggers neither
            // handler.
            channels.CurrentChanged += OnChannelCurrentChanged;
            Settings.Default.PropertyChanged += OnSettingsPropertyChanged;
            IsConfigurable = true;

            // Shows the connection control and starts the device search, using the
            // non-reconnecting path.
            BeginDeviceConnection();
        }

        /// <inheritdoc />
        protected override void BeginDeviceConnection(bool reconnecting = false)
        {
            // Placeholder shown while the device is searched for, on first connection and on
            // reconnection alike.
            DeviceConnectionControl connectionControl = new()
            {
                DeviceFullName = "MT03A Milliohm and Motor Tester",
                DeviceType = "MT03A",
            };

            // A reconnect swaps the content in place; a first connection slides the control in.
            if (reconnecting)
                contentControl.ReplaceContent(connectionControl);
            else
                contentControl.SlideIn(connectionControl);

            // A missing or non-boolean DemoMode value parses as false, so demo mode is off unless
            // the setting reads true.
            if (bool.TryParse(ConfigurationManager.AppSettings["DemoMode"], out bool demoMode) && demoMode)
                logger.Info("Initializing connection with Demo MT03A device.");

            base.BeginDeviceConnection(reconnecting, demoMode);
        }

        /// <inheritdoc />
        protected override void OnDeviceFound(IQuarovel device)
        {
            base.OnDeviceFound(device);

            // The plugin may have been disposed during the search; it then neither subscribes nor
            // builds a view.
            if (IsDisposed)
                return;

            // Copied to a local so the queued lambda builds the view around this collector even if
            // the property changes before it runs.
            var collector = DataCollector;
            // Gives the toolbar its reset path when a capture ends for any reason other than a
            // channel change.
            collector.DataCaptureStopped += OnDataCaptureStopped;

            // The device may be found on a search thread: the view is built on the UI thread, and
            // printing is offered once the chart exists.
            contentControl.Dispatcher.BeginInvoke(() =>
            {
                // The view gets the same selector instances as the toolbar, so both places show
                // and change the same ranges and channel.
                contentControl.SlideIn(new MilliohmMeterView(collector, channelSelector, resistanceRangeSelector, temperatureRangeSelector, DefaultLimit));
                NotifyCanExecutePrintChanged();
            });
        }

        #endregion
    }
}
