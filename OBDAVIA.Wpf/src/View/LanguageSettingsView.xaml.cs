/*
 * A settings tab whose data context is the language settings view model passed to its constructor.
 */
using OBDAVIA.Wpf.ViewModel;
using System.Windows.Controls;

namespace OBDAVIA.Wpf.View {
  internal partial class LanguageSettingsView : TabItem {
    public LanguageSettingsView(LanguageSettingsViewModel viewModel) {
      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
