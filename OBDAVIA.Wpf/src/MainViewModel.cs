using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Diagnostics;
using Quarovel;
using Quarovel.Plugins;
using Quarovel.Plugins.Generic;
using Quarovel.Vehicle;
using Quarovel.Wpf.Plugins;
using OBDAVIA.Wpf;
using OBDAVIA.Wpf.Dialogs;
using OBDAVIA.Wpf.View;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Documents;
using System.Windows.Input;

/// <summary>
/// Exposes plugins for display on the main application window.
/// </summary>
[ObservableObject]
internal sealed partial class MainViewModel : IDisposable
{
	#region Fields

	private const string safetyGuideResource = @"Resources\DO363-1 Milliohm and Motor Tester Safety guide WEB.pdf";
	private static readonly Logger logger = LogManager.GetCurrentClassLogger();

	private readonly IPluginManager<IQuarovelWpfPluginDescriptor> pluginManager;
	private readonly IUserApplicationSettings _appSettings;
	private readonly IPluginSelector pluginSelector;
	private readonly SettingsView settingsView;

	/// <summary>
	/// Keyboard shortcuts owned by this view model.
	/// </summary>
	private readonly InputBindingCollection keyBindings = new();

	private readonly string versionText = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

	#endregion

	#region Constructors

	public MainViewModel(IUserApplicationSettings appSettings, IPluginManager<IQuarovelWpfPluginDescriptor> pluginManager, IPluginSelector pluginSelector, SettingsView settingsView)
	{
		this.pluginManager = pluginManager;
		this._appSettings = appSettings;
		this.SidePanelPosition = appSettings.SidePanelPosition;
		this.settingsView = settingsView;

		this.pluginSelector = pluginSelector;
		// The selector is shown before the startup branch runs, so the settings branch opens its
		// panel over the selector.
		this.DisplayedContent = pluginSelector;
		this.pluginSelector.LoadPluginRequested += OnLoadPluginRequested;

		// Bind keystrokes to the commands
		this.keyBindings.Add(
			new KeyBinding(
				this.EscapeCommand,
				new KeyGesture(Key.Escape)));
		this.keyBindings.Add(
			new KeyBinding(
				this.EnterCommand,
				new KeyGesture(Key.Enter)));
		this.keyBindings.Add(
			new KeyBinding(
				this.SettingsCommand,
				new KeyGesture(Key.F7)));
		this.InputBindings = this.keyBindings;

		// Determine whether we should start with the settings or the tests.
		if (this.pluginManager.Count == 1)
		{
			// Only one plugin is available; go straight to it.
			this.SlideDirection = null;
			// A single installed plugin overrides first run, safe mode and a missing saved plugin.
			// First() cannot fail here because Count is exactly one.
			this.OnLoadPluginRequested(this, new LoadPluginRequestedEventArgs(this.pluginManager.Plugins.First().Id));
		}
		else if (appSettings.StartupPlugin == Guid.Empty || appSettings.SafeMode || !this.pluginManager.Has(appSettings.StartupPlugin))
		{
			// Either this is the first time the application has been run, we are in safe mode,
			// or the last used plugin is no longer available.
			// Regardless, we will show the settings.
			this.SlideDirection = null;
			this.SettingsCommand.Execute(null);
		}
		else
		{
			// Regular startup; go straight to the last used plugin.
			this.SlideDirection = null;
			this.OnLoadPluginRequested(this, new LoadPluginRequestedEventArgs(appSettings.StartupPlugin));
		}

		// Register for notifications
		appSettings.UserSettingChanged += AppSettings_UserSettingChanged;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Updates the UI if a plugin's user setting has been changed.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void AppSettings_UserSettingChanged(object sender, UserSettingChangedEventArgs e)
	{
		// Only the side panel position is mirrored here, and other setting changes are ignored.
		if (e.SettingName == nameof(IUserApplicationSettings.SidePanelPosition))
		{
			this.SidePanelPosition = this._appSettings.SidePanelPosition;
		}
	}

	/// <summary>
	/// Opens the requested plug-in: joins its callbacks to this host, shows its content and key bindings and remembers it.
	/// </summary>
	private void OnLoadPluginRequested(object sender, LoadPluginRequestedEventArgs e)
	{
		var plugin = this.pluginManager.Get(e.PluginId).GetPluginInstance();

		plugin.RegisterVehicleInformationCallback(() => this.CurrentVehicle);
		plugin.RegisterSidePanelRequestCallback(this.SetActiveSidePanel);
		if (plugin is IQuarovelPluginPrintable printable)
			printable.RegisterNotifyCanExecutePrintChanged(this.InvalidatePrintCommand);

		this.ActivePlugin = plugin;
		this.PrintCommand.NotifyCanExecuteChanged();
		this.DisplayedContent = plugin.Content;
		if (plugin is IQuarovelWpfPlugin wpfPlugin)
			this.InputBindings = wpfPlugin.InputBindings;

		this._appSettings.StartupPlugin = e.PluginId;
		logger.Info("Plug-in opened: " + plugin.Descriptor.Name);
	}

	private void SetActiveSidePanel(ISidePanel sidePanel) => this.ActiveSidePanel = sidePanel;

	/// <summary>
	/// BeginInvoke queues the notification on the UI dispatcher without waiting, so this can be
	/// called from any thread.
	/// </summary>
	private void InvalidatePrintCommand() => System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(NotifyPrintCommandCanExecuteChanged));

	private void NotifyPrintCommandCanExecuteChanged() => this.PrintCommand.NotifyCanExecuteChanged();

	#region Executable Commands

	[RelayCommand]
	private static void OpenSafetyGuide()
	{
		// Disposing the Process object releases the handle only and does not end the started
		// explorer process.
		using var process = new Process();
		process.StartInfo.FileName = "explorer";
		// The path is quoted because the file name contains spaces. Explorer opens the PDF with
		// the default handler.
		process.StartInfo.Arguments = $"\"{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}\\{safetyGuideResource}\"";
		process.Start();
	}

	[RelayCommand]
	private void Home()
	{
		// The plugin is captured first because ActivePlugin is cleared below, and it is only
		// disposed after the property and the print command have been updated.
		var plugin = this.ActivePlugin;

		this.DisplayedContent = this.pluginSelector;

		if (this.InputBindings is not null)
			InputBindingCollectionAssistant.UnLinkBindings(this.InputBindings);

		if (this.InputBindings is not null)
			this.InputBindings.LinkParentBindings(this.keyBindings);

		this.InputBindings = this.keyBindings;
		this.SlideDirection = Direction.Right;

		if (this.ActiveSidePanel is not null)
		{
			// The side panel's popup is closed before the panel is dropped, so it is not open
			// at the panel's next display.
			if (this.ActiveSidePanel.PopupVisible)
				this.ActiveSidePanel.ClosePopup();

			this.ActiveSidePanel = null;
		}

		if (this.ActivePlugin is not null)
		{
			logger.Info("Plug-in closed: " + this.ActivePlugin.Descriptor.Name);

			this.ActivePlugin = null;
			this.PrintCommand.NotifyCanExecuteChanged();

			if (plugin is IDisposable disposablePlugin)
				disposablePlugin.Dispose();
		}
	}

	[RelayCommand]
	private void Escape()
	{
		// With no side panel open, Escape opens settings instead of doing nothing.
		if (this.ActiveSidePanel is not null)
		{
			this.ClearSidePanel();
		}
		else
		{
			this.SettingsCommand.Execute(null);
		}
	}

	[RelayCommand]
	private void Enter()
	{
		if (this.ActiveSidePanel is not null)
		{
			if (this.ActiveSidePanel.PopupVisible)
			{
				this.ActiveSidePanel.ClosePopup();
			}
		}
	}

	[RelayCommand]
	private void Settings(Type pageType = null)
	{
		// A request for no particular page (F7, the Settings button) toggles the panel: if settings
		// are already shown, it closes them. A page request always navigates to that page.
		if (pageType == null)
		{
			// close the settings if they are already shown
			if (this.ActiveSidePanel is SettingsView)
			{
				this.ActiveSidePanel = null;
				return;
			}
		}

		// navigate to the requested page
		this.settingsView.SelectTab(pageType);
		this.ActiveSidePanel = this.settingsView;
	}

	[RelayCommand(CanExecute = nameof(CanExecutePrint))]
	private void Print()
	{
		if (this.ActivePlugin is Quarovel.Plugins.IQuarovelPluginPrintable pluginWithReport)
		{
			var document = (FlowDocument)pluginWithReport.GetPrintDocument();
			var printDialog = new PrintDialog(document) { Owner = System.Windows.Application.Current.MainWindow };
			printDialog.ShowDialog();
		}
	}

	[RelayCommand]
	private void About()
	{
		var aboutDialog = new AboutDialog(this.ActivePlugin?.GetDeviceInformation()) { Owner = System.Windows.Application.Current.MainWindow };
		aboutDialog.ShowDialog();
	}

	#endregion

	#endregion

	#region Properties

	public static bool CemMode
	{
		get => Diagnostics.DiagnosticsApplication.CemMode;
	}

	public bool SafeMode => this._appSettings.SafeMode;

	public bool DemoMode => this._appSettings.DemoMode;

	public string VersionText => this.versionText;

	/// <summary>
	/// The resources of the window that shows this view model.
	/// </summary>
	public System.Windows.ResourceDictionary Resources { get; set; }

	public Quarovel.Vehicle.VehicleInformation CurrentVehicle { get; private set; } = new InternalVehicle();

	#region UI-Bound Properties

	/// <summary>
	/// The side panel currently shown.
	/// </summary>
	[ObservableProperty]
	private ISidePanel activeSidePanel;

	/// <summary>
	/// Determines whether the given plugin is printable.
	/// </summary>
	public bool IsPrintable => this.ActivePlugin is IQuarovelPluginPrintable;

	/// <summary>
	/// Determines whether the given plugin is printable.
	/// </summary>
	public bool CanExecutePrint
	{
		get
		{
			var pluginWithReport = this.ActivePlugin as Quarovel.Plugins.IQuarovelPluginPrintable;
			// The plugin must implement the printable interface and also report itself printable.
			// IsPrintable above only checks the interface.
			return pluginWithReport != null && pluginWithReport.CanExecutePrint();
		}
	}

	private object displayedContent;
	public object DisplayedContent
	{
		get => this.displayedContent;
		private set => SetProperty(ref this.displayedContent, value);
	}

	/// <summary>
	/// Dictates the direction in which the screen will slide when navigating
	/// between screens (i.e. via plugins and the built-in test screens).
	/// </summary>
	private Direction? _slideDirection = Direction.Right;
	public Direction? SlideDirection
	{
		get => this._slideDirection;
		private set => SetProperty(ref this._slideDirection, value);
	}

	private IQuarovelPlugin activePlugin;
	public Quarovel.Plugins.IQuarovelPlugin ActivePlugin
	{
		get => this.activePlugin;
		private set
		{
			// SetProperty returns true only when the value actually changed, so IsPrintable is
			// raised only then.
			if (SetProperty(ref this.activePlugin, value))
			{
				OnPropertyChanged(nameof(this.IsPrintable));
			}
		}
	}

	private SidePanelPosition sidePanelPosition;
	public SidePanelPosition SidePanelPosition
	{
		get => this.sidePanelPosition;
		private set => SetProperty(ref this.sidePanelPosition, value);
	}

	/// <summary>
	/// Bindable property defining input bindings (i.e. keyboard shortcuts) for the plugin.
	/// </summary>
	private InputBindingCollection inputBindings;
	internal InputBindingCollection InputBindings
	{
		get => this.inputBindings;
		set
		{
			this.inputBindings = value;

			// Make the incoming bindings the child of our bindings
			if (this.inputBindings is not null)
				InputBindingCollectionAssistant.UnLinkBindings(this.inputBindings);

			if (this.inputBindings is not null)
				this.inputBindings.LinkParentBindings(this.keyBindings);

			this.OnPropertyChanged();
		}
	}

	#endregion

	#region IDisposable Support

	public void Dispose()
	{
		if (this.activePlugin is IDisposable disposablePlugin)
			disposablePlugin.Dispose();
	}

	#endregion

	#endregion
	public void ClearSidePanel()
	{
		if (this.ActiveSidePanel is null)
			return;

		// Each call first closes an open popup, and the panel is hidden only when no popup is
		// open. Repeated Escape presses therefore close the popup before the panel.
		if (this.ActiveSidePanel.PopupVisible)
		{
			this.ActiveSidePanel.ClosePopup();
			return;
		}

		this.ActiveSidePanel.Close();
		this.ActiveSidePanel = null;
	}
}
