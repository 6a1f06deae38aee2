/*
 * Main window that hosts the plug-in and settings content and binds to a MainViewModel. On
 * construction it fills the work area unless the application started in safe mode, and it copies
 * the view model's key bindings, replacing them whenever the view model raises a change for
 * InputBindings. A click outside the side panel, when the panel shows no popup, runs the view
 * model's EscapeCommand if it can execute. Clicking the vehicle area opens a modal dialog for the
 * current vehicle. The closing handler disposes the view model if it is disposable.
 */
using Quarovel;
using Quarovel.Wpf.Controls;
using OBDAVIA.Wpf.Dialogs;
using OBDAVIA.Wpf.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBDAVIA.Wpf.View {
  internal partial class PluginHostView : Window {
    #region Constructor
    public PluginHostView(MainViewModel viewModel) {
      this.InitializeComponent();

      // Initial settings
      viewModel.Resources = this.Resources;
      this.DataContext = viewModel;
      // The window applies the view model's key bindings: the plug-in's with the host's, or the host's alone.
      this.InputBindings.AddRange(viewModel.InputBindings);
      viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
      // The "SafeModeStartUp" property must already hold a bool; a missing entry makes the
      // unboxing throw. In safe mode the window keeps the size and position set in XAML.
      if (!(bool)Application.Current.Properties["SafeModeStartUp"]) {
        Rect workAreaRectangle = SystemParameters.WorkArea;
        this.Top = workAreaRectangle.Y;
        this.Left = workAreaRectangle.X;
        this.Height = workAreaRectangle.Height;
        this.Width = workAreaRectangle.Width;
      }

      // Subscribe to events
      this.Loaded += this.PluginHostView_Loaded;
      // Both Loaded and ShutdownStarted re-apply CustomWindowStyle as a dynamic resource
      // reference.
      this.Dispatcher.ShutdownStarted += this.Dispatcher_ShutdownStarted;
    }
    #endregion
    #region Event Handlers
    private void PluginHostView_Closing(object? sender, EventArgs e) {
      this.Cleanup();
    }
    #region Window Toolbar
    /// <summary>
    /// Returns true without asking while the home view is shown. Otherwise No gives false and Yes
    /// gives true. Any other dialog result shows the LanguageSettingsView and returns null.
    /// </summary>
    internal bool? ConfirmClose() {
      // Check if we're on the home view
      if (this.MainContentControl.Content is IPluginSelector) {
        return true;
      }
      MessageBoxResult result = VelbebexMessageBox.Show(this,
        StringResources.GetString(OBDAVIA.Strings.EXIT_WARNING), StringResources.GetString(OBDAVIA.Strings.EXIT_WARNING_TITLE),
        MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
      if (result == MessageBoxResult.No) {
        return false;
      }
      if (result == MessageBoxResult.Yes) {
        return true;
      }
      this.NavigationRequestedHandler(this, new NavigationRequestedEventArgs(typeof(LanguageSettingsView)));
      return null;
    }
    #endregion
    #region Menu
    private void SidePanelControl_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      // Acts only when the side panel reports no open popup.
      if (this.SidePanelControl.Content is ISidePanel sidePanel && !sidePanel.PopupVisible) {
        Point clickLocation = e.GetPosition(this);

        // A point above the window's origin counts as outside the side panel.
        if (clickLocation.Y < 0) {
          UndoAction((MainViewModel)this.DataContext);
        } else if (this.SidePanelControl.HorizontalAlignment == HorizontalAlignment.Left) {
          // For example, with Width 300 and margins 10 and 10, a click at X greater than 320 lies
          // outside a left-docked panel.
          if (clickLocation.X > this.SidePanelControl.Width + this.SidePanelControl.Margin.Left + this.SidePanelControl.Margin.Right) {
            UndoAction((MainViewModel)this.DataContext);
          }
        } else if (this.SidePanelControl.HorizontalAlignment == HorizontalAlignment.Right) {
          // For example, with ActualWidth 1200 and the same 320 total, a click at X less than 880
          // lies outside a right-docked panel.
          if (clickLocation.X < this.ActualWidth - (this.SidePanelControl.Width + this.SidePanelControl.Margin.Left + this.SidePanelControl.Margin.Right)) {
            UndoAction((MainViewModel)this.DataContext);
          }
        }
      }
    }
    private void VehicleContentControl_PreviewMouseDown(object sender, System.Windows.RoutedEventArgs e) {
      VehicleDialog dialog = new(((MainViewModel)this.DataContext).CurrentVehicle);
      dialog.Owner = this;
      dialog.ShowDialog();
      // The vehicle is edited in place, so its display is rebuilt to show the new values.
      this.VehicleContentControl.Content = null;
      // Clearing the content and re-binding forces the control to regenerate its content, even
      // though CurrentVehicle still refers to the same object.
      this.VehicleContentControl.SetBinding(ContentControl.ContentProperty, nameof(MainViewModel.CurrentVehicle));
      // Moves logical focus in the sender's focus scope to the window, so the clicked element does
      // not keep it.
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope((DependencyObject)sender), this);
    }
    private void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Only replacement of the whole property is handled; changes inside the existing binding
      // collection are not picked up here.
      if (e.PropertyName == nameof(MainViewModel.InputBindings)) {
        this.InputBindings.Clear();
        this.InputBindings.AddRange(((MainViewModel)sender!).InputBindings);
      }
    }
    private void MenuLink_Click(object sender, System.Windows.RoutedEventArgs e) {
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope((DependencyObject)sender), this);
    }
    #endregion
    #endregion
    #region NavigationRequestedHandler
    private void NavigationRequestedHandler(object? sender, NavigationRequestedEventArgs e) {
      // Acts only when the sender is a PluginHostView, as it is in ConfirmClose.
      if ((sender as PluginHostView) != null) { // If this is the sender
        this.MainContentControl.Show(e.DestinationType);
      }
    }
    #endregion
    #region Temporary Event Handlers
    private void PluginHostView_Loaded(object sender, RoutedEventArgs e) {
      this.SetResourceReference(Window.StyleProperty, "CustomWindowStyle");
    }
    private void Dispatcher_ShutdownStarted(object? sender, EventArgs e) {
      this.SetResourceReference(Window.StyleProperty, "CustomWindowStyle");
    }
    #endregion
  }
  internal partial class PluginHostView {
    #region Methods
    private void Cleanup() {
      if (this.DataContext is IDisposable disposable) { disposable.Dispose(); }
    }
    private static void UndoAction(MainViewModel viewModel) {
      // CanExecute is checked first, so the command only runs when the view model allows it.
      if (viewModel.EscapeCommand.CanExecute(null)) { viewModel.EscapeCommand.Execute(null); }
    }
    #endregion
  }
}
