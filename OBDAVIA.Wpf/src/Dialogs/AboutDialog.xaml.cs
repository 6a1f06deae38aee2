namespace OBDAVIA.Wpf.Dialogs {
    using OBDAVIA.Wpf.Properties;
    using Quarovel;
    using Quarovel.Wpf.Controls;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    internal partial class AboutDialog : VelbebexWindow {

        #region --- Constructors ---

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device">The device the active plug-in is connected to, or null.</param>
        internal AboutDialog(ConnectedDevice device) {
            InitializeComponent();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.ProductName.Text = OemResources.ApplicationName;
            this.Version.Text = versionInfo.FileVersion;
            this.Copyright.Text = versionInfo.LegalCopyright;
            if (device is null) {
                this.Model.Text = Properties.Resources.AboutNoDevice;
            } else {
                this.Model.Text = device.Model;
                this.Serial.Text = device.Serial;
                this.Driver.Text = device.Driver;
            }
        }

        #endregion --- Constructors ---

        #region --- Event Handlers ---

        /// <summary>
        /// Called when the user clicks the Legal Notices button.
        /// </summary>
        /// <param name="sender">The Legal Notices button.</param>
        /// <param name="e">The routed event args.</param>
        private void LegalButtonClicked(object sender, RoutedEventArgs e) {
            const string url = "www.vendor.example/about/legal-information";

            ProcessStartInfo startInfo = new(url);
            // UseShellExecute must be true so the operating system opens the address with its
            // default handler. On .NET 6 it defaults to false, and Process.Start would then try to
            // run the string as an executable file and fail.
            startInfo.UseShellExecute = true;

            // The returned Process is discarded. The dialog neither waits for nor tracks the
            // launched handler, so it stays open while the notices are shown.
            _ = Process.Start(startInfo);
        }

        /// <summary>
        /// Called when the user clicks the OK button.
        /// </summary>
        /// <param name="sender">The OK button.</param>
        /// <param name="e">The routed event args.</param>
        private void OKButtonClicked(object sender, RoutedEventArgs e) {
            // Closes the dialog with no DialogResult set.
            this.Close();
        }

        #endregion --- Event Handlers ---
    }
}
