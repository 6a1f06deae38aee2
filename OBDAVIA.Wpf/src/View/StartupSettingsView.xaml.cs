/*
 * Shows a settings tab whose XAML bindings read from the plugin selection view model passed in.
 */
using System.Windows.Controls;
using OBDAVIA.Wpf.ViewModel;

namespace OBDAVIA.Wpf.View;

#pragma warning disable CA1506

/// <summary>
/// Interaction logic for StartupSettingsView.xaml
/// </summary>
internal partial class StartupSettingsView : TabItem
{

	public StartupSettingsView(PluginSelectionViewModel viewModel)
	{
		this.InitializeComponent();
		// Bindings declared in the tab's XAML resolve against this view model.
		this.DataContext = viewModel;
	}
}
