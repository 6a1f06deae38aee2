namespace OBDAVIA.Wpf.Dialogs {
    using System;
    using System.Windows;
    using Quarovel.Wpf.Controls;

    /// <summary>
    /// Interaction logic for VelbebexMessageBox.xaml.
    /// </summary>
    public sealed partial class VelbebexMessageBox : VelbebexWindow {
        private readonly MessageBoxButton availableButtons;
        private readonly MessageBoxResult defaultResult;
        /// <summary>
        /// Starts as the default MessageBoxResult value, None. The click handlers below are the
        /// only writers of it, so closing the window without clicking a button leaves Result
        /// as None.
        /// </summary>
        private MessageBoxResult result;

        #region --- Constructors ---

        /// <summary>
        /// Constructor.
        /// </summary>
        private VelbebexMessageBox(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
            this.InitializeComponent();
            this.Owner = owner;
            this.Title = caption;
            this.DisplayText.Text = messageBoxText;
            this.availableButtons = button;
            this.defaultResult = defaultResult;
            System.Drawing.Icon image = icon switch {
                MessageBoxImage.Error => System.Drawing.SystemIcons.Error,
                MessageBoxImage.Question => System.Drawing.SystemIcons.Question,
                MessageBoxImage.Warning => System.Drawing.SystemIcons.Warning,
                MessageBoxImage.Information => System.Drawing.SystemIcons.Information,
                _ => null,
            };
            if (image is not null) {
                this.ImageContainer.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    image.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }

        #endregion --- Constructors ---

        #region --- Properties ---

        /// <summary>
        /// Gets the result of the message box modal.
        /// </summary>
        public MessageBoxResult Result {
            // The setter is private, so callers can only read the outcome after ShowDialog
            // returns.
            get { return this.result; }
            private set { this.result = value; }
        }

        #endregion --- Properties ---

        #region --- Overrides ---

        /// <summary>
        /// Called after the rendering is complete.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnContentRendered(EventArgs e) {
            base.OnContentRendered(e);
            // SetButtons runs only after the base handler, when the content has been rendered. WPF
            // raises ContentRendered once, after the first render, so the button layout is set a
            // single time per dialog.
            this.SetButtons();
        }

        #endregion --- Overrides ---

        #region --- Event Handlers ---

        /// <summary>
        /// Called when the user clicks the No button.
        /// </summary>
        /// <param name="sender">The No button.</param>
        /// <param name="e">The routed event args.</param>
        private void NoButton_Click(object sender, RoutedEventArgs e) {
            // Result must be assigned before DialogResult. Setting DialogResult closes the window,
            // and code after ShowDialog reads Result as soon as it returns.
            this.Result = MessageBoxResult.No;
            // Setting DialogResult on a window opened with ShowDialog closes it and lets
            // ShowDialog return. Every handler assigns false, so the returned bool does not tell
            // the buttons apart; callers must read Result instead.
            this.DialogResult = false;
        }

        /// <summary>
        /// Called when the user clicks the OKYes button.
        /// </summary>
        /// <param name="sender">The OKYes button.</param>
        /// <param name="e">The routed event args.</param>
        private void OKYesButton_Click(object sender, RoutedEventArgs e) {
            // The same handler serves the OKYes button for every button set: it records OK for the
            // OK sets and Yes for the Yes sets.
            this.Result = this.availableButtons is MessageBoxButton.OK or MessageBoxButton.OKCancel ? MessageBoxResult.OK : MessageBoxResult.Yes;
            this.DialogResult = false;
        }

        /// <summary>
        /// Called when the user clicks the Cancel button.
        /// </summary>
        /// <param name="sender">The Cancel button.</param>
        /// <param name="e">The routed event args.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            // Cancel follows the same order as the other handlers: record the result first, then
            // close through DialogResult.
            this.Result = MessageBoxResult.Cancel;
            this.DialogResult = false;
        }

        #endregion --- Event Handlers ---

        #region --- Methods ---

        /// <summary>
        /// Shows the buttons of the button set and makes the button of the default result the default button.
        /// </summary>
        private void SetButtons() {
            bool yesNo = this.availableButtons is MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel;
            this.OKYesText.Text = yesNo ? Properties.Resources.Yes : Properties.Resources.OK;
            this.No.Visibility = yesNo ? Visibility.Visible : Visibility.Collapsed;
            this.Cancel.Visibility = this.availableButtons is MessageBoxButton.OKCancel or MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            (this.defaultResult switch {
                MessageBoxResult.No => this.No,
                MessageBoxResult.Cancel => this.Cancel,
                _ => this.OKYes,
            }).IsDefault = true;
        }

        #region Show Overloads

        /// <summary>
        /// Displays a message box that has a message and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(string messageBoxText) {
            // A null owner leaves the box without an owner window. In that case CenterOwner in the
            // XAML has no window to centre on, and the box is not kept in front of any window. An
            // empty caption gives a blank title bar.
            VelbebexMessageBox box = new(null, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            // ShowDialog blocks until the box closes. Its bool? return is discarded because the
            // outcome is carried by Result.
            _ = box.ShowDialog();
            // The instance is read after it has closed. Only the stored field is accessed, so
            // reading it after Close is still valid.
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message and title bar caption;
        /// and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption) {

            // Same pattern as the single-argument overload, but with a caller-supplied caption. An
            // OK-only button set, no image and no default result are fixed here.
            VelbebexMessageBox box = new(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, and button;
        /// and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) {
            // The caller chooses the button set. The image stays None and the default result stays
            // None.
            VelbebexMessageBox box = new(null, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button,
        /// and icon;
        /// and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <param name="icon">A MessageBoxImage value that specifies the icon to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon) {
            // Adds the caller's image while the default result stays None. Every owner-less
            // overload funnels into the same six-argument constructor.
            VelbebexMessageBox box = new(null, messageBoxText, caption, button, icon, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button,
        /// icon, and default result;
        /// and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A string that specifies the text to display.</param>
        /// <param name="caption">A string that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <param name="icon">A MessageBoxImage value that specifies the icon to display.</param>
        /// <param name="defaultResult">A MessageBoxResult value that specifies the default result of the message box.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            MessageBoxResult defaultResult) {
            // The caller's defaultResult is passed straight through. How it is applied is decided
            // inside the constructor and SetButtons, not here.
            VelbebexMessageBox box = new(null, messageBoxText, caption, button, icon, defaultResult);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, and that returns a result.
        /// The message box displays in front of the specified window.
        /// </summary>
        /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText) {
            // With an owner, CenterOwner positions the box over that window and keeps it in front
            // of it while the modal loop runs.
            VelbebexMessageBox box = new(owner, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, and that returns a result.
        /// The message box displays in front of the specified window.
        /// </summary>
        /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption) {
            // Owner variant of the caption overload. The defaults match its owner-less
            // counterpart.
            VelbebexMessageBox box = new(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, and button;
        /// and that returns a result.
        /// The message box displays in front of the specified window.
        /// </summary>
        /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button) {
            // Owner variant with a caller-chosen button set. The image and default result stay
            // None.
            VelbebexMessageBox box = new(owner, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button,
        /// and icon;
        /// and that returns a result.
        /// The message box displays in front of the specified window.
        /// </summary>
        /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <param name="icon">A MessageBoxImage value that specifies the icon to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(
            Window owner,
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon) {
            // Owner variant with both an image and a button set. The default result stays None.
            VelbebexMessageBox box = new(owner, messageBoxText, caption, button, icon, MessageBoxResult.None);
            _ = box.ShowDialog();
            return box.Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button,
        /// icon, and default result;
        /// and that returns a result.
        /// The message box displays in front of the specified window.
        /// </summary>
        /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
        /// <param name="messageBoxText">A String that specifies the text to display.</param>
        /// <param name="caption">A String that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <param name="icon">A MessageBoxImage value that specifies the icon to display.</param>
        /// <param name="defaultResult">A MessageBoxResult value that specifies the default result of the message box.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageBoxResult Show(
            Window owner,
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            MessageBoxResult defaultResult) {
            // The most complete overload. Every argument is forwarded unchanged, and the result
            // comes back through Result after the modal loop ends.
            VelbebexMessageBox box = new(owner, messageBoxText, caption, button, icon, defaultResult);
            _ = box.ShowDialog();
            return box.Result;
        }

        #endregion Show Overloads

        #endregion --- Methods ---
    }
}
