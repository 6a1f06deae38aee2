/*
 * Keeps a group of radio buttons and the current item of a shared channel collection view in step,
 * in both directions. Each button's Tag holds a MotorPhase. Checking a button moves the
 * collection's current item to the channel with that phase. A change of current item, from here or
 * elsewhere, checks the button with the matching Tag. The constructor needs CurrentItem to be a
 * Channel, and Close only runs the action supplied at construction.
 */
namespace MilliohmMeter.Wpf.View
{
    #region Using Directives

    using Quarovel;
    using Quarovel.Wpf;
    using MilliohmTester;
    using System;
    using System.Windows.Controls;
    using System.ComponentModel;
    using ViewModel;
    using System.Linq;

    #endregion

    /// <summary>
    /// A ISidePanel to set channel configuration
    /// </summary>
    public partial class ChannelSettingsView
        : Border, ISidePanel
    {
        #region Private Fields

        /// <summary>
        /// Shared collection view whose current item is the selected channel.
        /// </summary>
        private readonly ICollectionView _channels;

        private readonly Action CloseAction;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Checks the current channel's button and follows later moves of the current channel.
        /// </summary>
        public ChannelSettingsView(ICollectionView channels, Action closeAction)
        {
            this.InitializeComponent();
            this._channels = channels;
            this.CloseAction = closeAction;
            // A null CurrentItem throws here, because the cast yields null and Phase is then read
            // from it.
            this.SelectPhase(((Channel)channels.CurrentItem).Phase);
            // Subscribed after the initial selection, so that first check does not go through
            // Channels_CurrentChanged.
            this._channels.CurrentChanged += this.Channels_CurrentChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Caption of the sidepanel
        /// </summary>
        public string Caption => Strings.Channel;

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

        private void Radio_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            // The phase comparison ends the round trip: when SelectPhase checks a button after a
            // current change, this handler runs again, but the phase already matches, so nothing
            // moves.
            if (radioButton != null
             && radioButton.IsChecked != null
             && (bool)radioButton.IsChecked
             && ((Channel)this._channels.CurrentItem).Phase != (MotorPhase)radioButton.Tag)
            {
                // First throws if no channel in the source has the button's phase.
                this._channels.MoveCurrentTo(this._channels.SourceCollection.Cast<Channel>().First(c => c.Phase == (MotorPhase)radioButton.Tag));
            }
        }

        private void Channels_CurrentChanged(object sender, System.EventArgs e)
        {
            this.SelectPhase(((Channel)this._channels.CurrentItem).Phase);
        }

        private void SelectPhase(MotorPhase phase)
        {
            // Only RadioButton children are scanned. The first whose Tag matches is checked. If
            // none match, nothing changes.
            foreach (var item in this.SourceGrid.Children.OfType<RadioButton>())
            {
                if (this._channels != null && (MotorPhase)item.Tag == phase)
                {
                    item.IsChecked = true;
                    return;
                }
            }
        }
        #endregion
    }
}
