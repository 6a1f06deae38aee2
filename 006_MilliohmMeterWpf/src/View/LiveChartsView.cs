namespace MilliohmMeter.Wpf.View
{
    #region Using Directives

    using CommunityToolkit.Mvvm.Messaging;
    using Quarovel;
    using Quarovel.Wpf.Toolbar;
    using MilliohmMeter.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    #endregion

    /// <summary>
    /// A view to show LiveChart and RangeSpinBox
    /// </summary>
    internal partial class LiveChartsView : Border
    {
        #region Public Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LiveChartsView" /> class.
        /// </summary>
        /// <param name="dataCollector">Data Collector.</param>
        public LiveChartsView(IQuarovelDataCollector dataCollector,
                            RangeSpinBox resistanceSpinBox,
                            RangeSpinBox temperatureSpinBox,
                            double numPoints)
        {
            // All three arguments are used at once below, so they are checked before any binding
            // is made.
            ArgumentNullException.ThrowIfNull(dataCollector, "collector");
            ArgumentNullException.ThrowIfNull(resistanceSpinBox, nameof(resistanceSpinBox));
            ArgumentNullException.ThrowIfNull(temperatureSpinBox, nameof(temperatureSpinBox));

            this.InitializeComponent();

            // The view model starts from the bounds the spin boxes already show, so the chart
            // opens on the toolbar's current range rather than its own defaults.
            var viewModel = new LiveChartsViewModel(dataCollector, numPoints)
            {
                MeasurementUnits = (MeasurementUnits)Settings.Default["MeasurementUnits"],
                ResistanceLowerBoundMeasure = resistanceSpinBox.LowerBoundMeasure,
                ResistanceLowerBound = resistanceSpinBox.LowerBound,
                ResistanceUpperBoundMeasure = resistanceSpinBox.UpperBoundMeasure,
                ResistanceUpperBound = resistanceSpinBox.UpperBound,
                TemperatureLowerBoundMeasure = temperatureSpinBox.LowerBoundMeasure,
                TemperatureLowerBound = temperatureSpinBox.LowerBound,
                TemperatureUpperBoundMeasure = temperatureSpinBox.UpperBoundMeasure,
                TemperatureUpperBound = temperatureSpinBox.UpperBound,
            };

            // One-way bindings from the view model to the spin boxes: when the chart changes its
            // limits, the toolbar values follow, but typing in a spin box does not write back
            // through these bindings.
            Binding bindResistanceUpper = new Binding();
            bindResistanceUpper.Source = viewModel;
            bindResistanceUpper.Path = new PropertyPath("ResistanceUpperBound");
            bindResistanceUpper.Mode = BindingMode.OneWay;
            bindResistanceUpper.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // SetBinding replaces any binding already on UpperValueProperty, so this view becomes
            // the only binding source for that spin box value.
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

            // DataContext is set after the explicit bindings, which carry their own Source and so
            // do not depend on it.
            this.DataContext = viewModel;

            // Registered with the weak messenger, so this view does not need to unregister to be
            // collected, and theme changes stop once it is gone.
            WeakReferenceMessenger.Default.Register<SettingChangedMessage>(this, this.MessageHandler);

            // Applied once at construction so the first render already uses the current theme;
            // later changes come through MessageHandler.
            this.ApplyTheme();
        }

        #endregion

        #region Private Methods

        private void MessageHandler(object recipient, SettingChangedMessage message)
        {
            // Only a change to the Theme setting triggers a restyle; other settings are ignored
            // here.
            if (string.Equals(message.PropertyName, "Theme"))
            {
                this.ApplyTheme();
            }
        }

        #endregion
    }
}
