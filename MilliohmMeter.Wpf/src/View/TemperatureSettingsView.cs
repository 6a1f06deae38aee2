namespace MilliohmMeter.Wpf.View
{
    #region Using Directives

    using MilliohmMeter.Properties;
    using Quarovel;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// A ISidePanel to set the temperature range mode
    /// </summary>
    public partial class TemperatureSettingsView
        : Border, ISidePanel
    {
        #region Private Fields

        private readonly Action CloseAction;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Shows the saved mode checked.
        /// </summary>
        public TemperatureSettingsView(Action closeAction)
        {
            this.InitializeComponent();
            this.CloseAction = closeAction;

            foreach (var item in this.Modes.Children.OfType<RadioButton>())
            {
                item.Content = ((RangeMode)item.Tag).ToCeilingRange();
                item.IsChecked = (RangeMode)item.Tag == Settings.Default.TemperatureRangeMode;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Caption of the sidepanel
        /// </summary>
        public string Caption => MilliohmTester.Properties.Resources.ChannelNameTemp;

        #endregion

        #region Public Methods

        /// <summary>
        /// Close the view
        /// </summary>
        public void Close()
        {
            this.CloseAction?.Invoke();
        }

        #endregion

        #region Private Methods

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            var mode = (RangeMode)((RadioButton)sender).Tag;

            if (Settings.Default.TemperatureRangeMode != mode)
            {
                Settings.Default.TemperatureRangeMode = mode;
            }
        }

        #endregion
    }
}
