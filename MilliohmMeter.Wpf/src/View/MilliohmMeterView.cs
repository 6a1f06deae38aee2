namespace MilliohmMeter.Wpf.View
{
    #region Using Directives

    using Quarovel;
    using Quarovel.Wpf.Toolbar;
    using MilliohmMeter.ViewModel;
    using MilliohmTester;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// A view that combine LiveChartView and ChannelSettingsView
    /// </summary>
    internal partial class MilliohmMeterView : Grid
    {
        #region Private Fields

        private readonly ICollectionView selectChannelView;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MilliohmMeterView" /> class.
        /// </summary>
        /// <param name="dataCollector">Data Collector.</param>
        public MilliohmMeterView(IQuarovelDataCollector dataCollector,
                            SelectorSpinBox chanSpinbox,
                            RangeSpinBox resSpinBox,
                            RangeSpinBox tempSpinBox,
                            double maxSpec)
        {
            ArgumentNullException.ThrowIfNull(dataCollector, "collector");
            ArgumentNullException.ThrowIfNull(chanSpinbox, nameof(chanSpinbox));
            ArgumentNullException.ThrowIfNull(resSpinBox, nameof(resSpinBox));
            ArgumentNullException.ThrowIfNull(tempSpinBox, nameof(tempSpinBox));

            this.InitializeComponent();

            // Using Items as ICollectionView means the channel spin box shares its current-item
            // tracking with this view, so moving the toolbar selection raises CurrentChanged here.
            this.selectChannelView = chanSpinbox.Items;
            this.selectChannelView.CurrentChanged += this.SelectedChannelView_CurrentChanged;

            this.Chart.Content = new LiveChartsView(dataCollector, resSpinBox, tempSpinBox, maxSpec);
            var viewModel = new MilliohmMeterViewModel(dataCollector, maxSpec);
            // Taken from CurrentItem at construction because CurrentChanged is raised only on
            // later moves; a null current item here throws.
            viewModel.Phase = ((Channel)this.selectChannelView.CurrentItem).Phase;

            this.DataContext = viewModel;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Keeps the view model's phase in step with every later change of the toolbar's current
        /// channel.
        /// </summary>
        private void SelectedChannelView_CurrentChanged(object sender, System.EventArgs e)
        {
            ((MilliohmMeterViewModel)this.DataContext).Phase = ((Channel)selectChannelView.CurrentItem).Phase;
        }
        #endregion
    }
}
