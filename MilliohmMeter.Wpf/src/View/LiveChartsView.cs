/*
 * Builds the chart view for a data collector and ties two toolbar range spin boxes to its view
 * model. The view model starts from the spin boxes' current limits and bounds. One-way bindings
 * then push the view model's resistance and temperature bounds back onto the spin boxes' lower and
 * upper values. Chart colours come from the host's "WindowForegroundBrush" resource and are
 * reapplied each time a SettingChangedMessage named "Theme" arrives. CaptureImage renders the
 * control, as currently laid out, into a frozen bitmap.
 */
namespace MilliohmMeter.Wpf.View
{
    #region Using Directives

    using CommunityToolkit.Mvvm.Messaging;
    using Quarovel;
    using Quarovel.Wpf.Toolbar;
    using SkiaSharp;
    using MilliohmMeter.Properties;
    using MilliohmMeter.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    #endregion

    /// <summary>
    /// A view to show LiveChart and RangeSpinBox
    /// </summary>
    internal partial class LiveChartsView : Border
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LiveChartsView" /> class.
        /// </summary>
        /// <param name="dataCollector">Data Collector.</param>
        public LiveChartsView(IQuarovelDataCollector dataCollector,
                            RangeSpinBox resistanceSpinBox,
                            RangeSpinBox temperatureSpinBox,
                            double maxSpec)
        {
            ArgumentNullException.ThrowIfNull(dataCollector, "collector");
            ArgumentNullException.ThrowIfNull(resistanceSpinBox, nameof(resistanceSpinBox));
            ArgumentNullException.ThrowIfNull(temperatureSpinBox, nameof(temperatureSpinBox));

            this.InitializeComponent();

            // The spin box values are copied once, as start values. The stored MeasurementUnits
            // setting is unboxed, so a value of another type throws InvalidCastException.
            var viewModel = new LiveChartsViewModel(dataCollector, maxSpec)
            {
                MeasurementUnits = (MeasurementUnits)Settings.Default["MeasurementUnits"],
                MinimumResistance = resistanceSpinBox.Minimum,
                ResistanceLowerBound = resistanceSpinBox.LowerValue,
                MaximumResistance = resistanceSpinBox.Maximum,
                ResistanceUpperBound = resistanceSpinBox.UpperValue,
                MinimumTemperature = temperatureSpinBox.Minimum,
                TemperatureLowerBound = temperatureSpinBox.LowerValue,
                MaximumTemperature = temperatureSpinBox.Maximum,
                TemperatureUpperBound = temperatureSpinBox.UpperValue,
            };

            // OneWay means the view model drives the spin box: bound changes in the view model
            // move the spin box values, and this binding carries nothing back from the spin box.
            Binding bindResistanceUpper = new Binding();
            bindResistanceUpper.Source = viewModel;
            bindResistanceUpper.Path = new PropertyPath("ResistanceUpperBound");
            bindResistanceUpper.Mode = BindingMode.OneWay;
            bindResistanceUpper.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(resistanceSpinBox, RangeSpinBox.UpperValueProperty, bindResistanceUpper);

            Binding bindResistanceLower = new Binding();
            bindResistanceLower.Source = viewModel;
            bindResistanceLower.Path = new PropertyPath("ResistanceLowerBound");
            bindResistanceLower.Mode = BindingMode.OneWay;
            bindResistanceLower.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(resistanceSpinBox, RangeSpinBox.LowerValueProperty, bindResistanceLower);

            Binding bindTemperatureUpper = new Binding();
            bindTemperatureUpper.Source = viewModel;
            bindTemperatureUpper.Path = new PropertyPath("TemperatureUpperBound");
            bindTemperatureUpper.Mode = BindingMode.OneWay;
            bindTemperatureUpper.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(temperatureSpinBox, RangeSpinBox.UpperValueProperty, bindTemperatureUpper);

            Binding bindTemperatureLower = new Binding();
            bindTemperatureLower.Source = viewModel;
            bindTemperatureLower.Path = new PropertyPath("TemperatureLowerBound");
            bindTemperatureLower.Mode = BindingMode.OneWay;
            bindTemperatureLower.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(temperatureSpinBox, RangeSpinBox.LowerValueProperty, bindTemperatureLower);

            // Must be set before ApplyTheme, which casts DataContext to LiveChartsViewModel.
            this.DataContext = viewModel;

            // The default WeakReferenceMessenger holds this view weakly, so the registration alone
            // does not keep it alive.
            WeakReferenceMessenger.Default.Register<SettingChangedMessage>(this, this.MessageHandler);

            this.ApplyTheme();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Colours the chart from the host's skin: its text and dashed grid take the skin's foreground,
        /// resistance is blue and temperature orange in either skin.
        /// </summary>
        public void ApplyTheme()
        {
            var viewModel = (LiveChartsViewModel)this.DataContext;
            // Falls back to black when the resource is missing or is not a SolidColorBrush.
            var foreground = (this.TryFindResource("WindowForegroundBrush") as SolidColorBrush)?.Color ?? Colors.Black;

            // Only the RGB channels are copied, so the text is always opaque.
            viewModel.TextColor = new SKColor(foreground.R, foreground.G, foreground.B);
            // An alpha of 0x60 is 96 of 255, about 38% opacity, which lets the grid lines show
            // fainter than the text.
            viewModel.GridColor = viewModel.TextColor.WithAlpha(0x60);
            viewModel.ResistanceColor = SKColors.DodgerBlue;
            viewModel.TemperatureColor = SKColors.DarkOrange;
            viewModel.AxisTextSize = 12D;
            viewModel.AxisLabelSize = 14D;
        }

        /// <summary>
        /// An image of the chart as it is shown now, at its shown size.
        /// </summary>
        public ImageSource CaptureImage()
        {
            // The size is rounded up to whole pixels, for example 300.4 by 200 gives 301 by 200.
            // At 96 DPI, one pixel maps to one device-independent unit.
            var image = new RenderTargetBitmap((int)Math.Ceiling(this.ActualWidth), (int)Math.Ceiling(this.ActualHeight), 96D, 96D, PixelFormats.Pbgra32);
            image.Render(this);
            // Freezing makes the bitmap read-only and usable from other threads.
            image.Freeze();
            return image;
        }

        #endregion

        #region Private Methods

        private void MessageHandler(object recipient, SettingChangedMessage message)
        {
            // Ordinal, case-sensitive match. Messages about other settings are ignored.
            if (string.Equals(message.SettingName, "Theme"))
            {
                this.ApplyTheme();
            }
        }

        #endregion
    }
}
