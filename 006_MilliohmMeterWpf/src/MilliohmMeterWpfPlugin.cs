using CommunityToolkit.Mvvm.Input;
using Quarovel;
using Quarovel.Wpf;
using Quarovel.Wpf.Controls;
using Quarovel.Wpf.Plugins;
using Quarovel.Wpf.Toolbar;
using MilliohmMeter.Wpf.View;
using MilliohmTester;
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
            // Relies on the view's element tree: the content must be a MilliohmMeterView holding a
            // ContentControl named "Chart" whose content is a LiveChartsView; any other layout
            // makes these casts throw.
            LiveChartsView chartView = (LiveChartsView)((ContentControl)((MilliohmMeterView)contentControl.Content).FindName("Chart")).Content;
            ImagePrintDocument pd = new(chartView.CaptureImage());
            return pd;
        }

        #endregion

        #region Start/Stop Command

        [RelayCommand()]
        private void ExecuteStartStop()
        {
            // The command has no CanExecute guard, so a press before a collector exists surfaces
            // as an exception rather than being ignored.
            if (DataCollector == null)
                throw new Exception("Application is not in a state to start collecting.");

            // A second press while collecting stops collection; the button state and
            // IsConfigurable are not touched on this path.
            if (DataCollector.IsCollecting)
            {
                StopCollection();
                return;
            }

            // StartCollection's result is treated as failure when true: the button is unchecked
            // and the toolbar stays configurable. On false, collection is running and the controls
            // are locked below.
            if (StartCollection(((Channel)channels.CurrentItem).MotorPhase))
            {
                startStopButton.IsChecked = false;
                return;
            }

            startStopButton.IsChecked = true;

            startStopButton.AnimationsEnabled =
            channelSelector.AnimationsEnabled =
            resistanceRangeSelector.AnimationsEnabled =
            temperatureRangeSelector.AnimationsEnabled = true;

            IsConfigurable = false;
        }

        #endregion

        #region Settings Commands

        [RelayCommand()]
        private void ShowChannelSettingsView()
        {
            // Pressing the channel selector again while its panel is open closes the panel, so the
            // command toggles.
            if (activeSettingsView == typeof(ChannelSettingsView))
            {
                SettingsView = null;
                activeSettingsView = null;
            }
            else
            {
                activeSettingsView = typeof(ChannelSettingsView);

                SettingsView = new ChannelSettingsView((ICollectionView)channelSelector.Items, new Action(OnChannelSettingsViewClosed));
            }

            // Focus goes back to the content area within the toolbar's focus scope, which keeps
            // the Enter key binding reaching the start/stop command.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(channelSelector), contentControl);
        }

        #endregion

        #endregion

        #region Private Members

        #region General

        private readonly SlidingContentControl contentControl;
        private readonly SwitchToggleButton startStopButton;
        private readonly SelectorSpinBox channelSelector;
        private readonly RangeSpinBox resistanceRangeSelector;
        private readonly RangeSpinBox temperatureRangeSelector;
        private readonly ICollectionView channels;
        private readonly InputBindingCollection inputBindings;

        private void OnChannelCurrentChanged(object sender, EventArgs e) => SelectMotorPhase(((Channel)channels.CurrentItem).MotorPhase);

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WindingConductor")
            {
                Conductor con = ConductorLibrary.Instance.GetConductor(MilliohmMeterSettings.Instance.WindingConductor);

                // A conductor is only swapped onto a collector that already has one, and an
                // unknown conductor name is ignored rather than clearing it.
                if (DataCollector != null && DataCollector.Conductor != null && con != null)
                    DataCollector.Conductor = con;
            }

            if (e.PropertyName == "ResistanceRangeMode")
            {
                resistanceRangeSelector.IsAutoRange = MilliohmMeterSettings.Instance.ResistanceRangeMode == RangeMode.Auto;
                // Both the auto flag and the range are refreshed, so changing the mode in the
                // settings panel updates the toolbar immediately.
                resistanceRangeSelector.Range = MilliohmMeterSettings.Instance.ResistanceRangeMode.ToCeilingRange();
            }

            if (e.PropertyName == "TemperatureRangeMode")
            {
                temperatureRangeSelector.IsAutoRange = MilliohmMeterSettings.Instance.TemperatureRangeMode == RangeMode.Auto;
                temperatureRangeSelector.Range = MilliohmMeterSettings.Instance.TemperatureRangeMode.ToCeilingRange();
            }
        }

        private Type? activeSettingsView = null;

        /// <summary>
        /// Clears the active view only if it is still this panel; another panel opened since then
        /// keeps its state.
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

        public MilliohmMeterWpfPlugin()
        {
            contentControl = new() { TransitionSpeed = (double)Application.Current.FindResource("TransitionSpeed.Normal"), AnimationsEnabled = true };
            startStopButton = new() { AnimationsEnabled = true, ContentActive = MilliohmMeter.Resources.Images.Start_Stop_000_small, ContentInactive = MilliohmMeter.Resources.Images.Start_Stop_100_small };
            // IsSynchronizedWithCurrentItem is false, so the selector does not move the
            // collection's current item; it is driven only by the channel settings view.
            channelSelector = new() { AnimationsEnabled = true, Icon = MilliohmMeter.Resources.Images.Channel_small, HorizontalAlignment = HorizontalAlignment.Left, IsSynchronizedWithCurrentItem = false, PropertyPath = "Name" };
            resistanceRangeSelector = new() { AnimationsEnabled = true, RangeSource = ResistanceRanges.All, Range = MilliohmMeterSettings.Instance.ResistanceRangeMode.ToCeilingRange(), IsAutoRange = MilliohmMeterSettings.Instance.ResistanceRangeMode == RangeMode.Auto, Title = "", Units = "", Icon = MilliohmMeter.Resources.Images.Resistance_small, HighlightsSelectedRange = false };
            temperatureRangeSelector = new() { AnimationsEnabled = true, RangeSource = TemperatureRanges.All, Range = MilliohmMeterSettings.Instance.TemperatureRangeMode.ToCeilingRange(), IsAutoRange = MilliohmMeterSettings.Instance.TemperatureRangeMode == RangeMode.Auto, HighlightsSelectedRange = false, Title = "" };
            // The array order sets the order of channels in the selector and which phase starts as
            // current: V1.
            channels = CollectionViewSource.GetDefaultView(new Channel[]
            {
                new() {MotorPhase = MotorPhase.V1},
                new() {MotorPhase = MotorPhase.V2},
                new() {MotorPhase = MotorPhase.W1},
                new () {MotorPhase = MotorPhase.W2},
                new () {MotorPhase = MotorPhase.U1},
                new () {MotorPhase = MotorPhase.U2}
            });
            inputBindings = new();
            List<object> a = new();

            startStopButton.Command = ExecuteStartStopCommand;
            a.Add(startStopButton);

            InputBindings.Add(new InputBinding(ExecuteStartStopCommand, new KeyGesture(Key.Enter)));

            channelSelector.Items = channels;
            channelSelector.Command = ShowChannelSettingsViewCommand;
            a.Add(channelSelector);
            resistanceRangeSelector.Command = ShowResistanceSettingsViewCommand;
            a.Add(resistanceRangeSelector);

            // Throws when the "MeasurementUnits" application property is missing or is not a
            // MeasurementUnits value; it has to be set before the plugin is built.
            MeasurementUnits units = (MeasurementUnits)Application.Current.Properties["MeasurementUnits"];

            if (units == MeasurementUnits.Metric)
            {
                temperatureRangeSelector.Icon = MilliohmMeter.Resources.Images.Temperature_001_small;
                temperatureRangeSelector.Units = "";
                temperatureRangeSelector.UnitsFormat = "";
                temperatureRangeSelector.UnitsSuffix = "";
            }
            else
            {
                temperatureRangeSelector.Icon = MilliohmMeter.Resources.Images.Temperature_003_small;
                temperatureRangeSelector.Units = "";
                temperatureRangeSelector.UnitsFormat = "";
                temperatureRangeSelector.UnitsSuffix = "";
            }

            temperatureRangeSelector.Command = ShowTemepratureSettingsViewCommand;
            a.Add(temperatureRangeSelector);

            ToolbarItems = a;

            // Handlers are attached only after every control is set up, so events cannot reach
            // half-initialized fields.
            channels.CurrentChanged += new EventHandler(OnChannelCurrentChanged);
            MilliohmMeterSettings.Instance.PropertyChanged += new PropertyChangedEventHandler(OnSettingsPropertyChanged);
            // The toolbar starts configurable and stays so until collection starts.
            IsConfigurable = true;
        }

        /// <inheritdoc />
        protected override void BeginDeviceConnection(bool reconnecting = false)
        {
            DeviceConnectionControl connectionControl = new()
            {
                DeviceFullName = "MT03A Milliohm and Motor Tester",
                DeviceType = "MT03A",
            };

            // On a reconnect the panel is swapped in place; the slide animation is used only for
            // the first connection.
            if (reconnecting)
                contentControl.Replace(connectionControl);
            else
                contentControl.SlideIn(connectionControl);

            // A missing or unparsable "DemoMode" setting leaves demoMode false, so the real device
            // is used.
            if (bool.TryParse(ConfigurationManager.AppSettings["DemoMode"], out bool demoMode) && demoMode)
                logger.Info("Initializing connection with Demo MT03A device.");

            ConnectDevice(reconnecting, demoMode);
        }

        #endregion
    }
}
