/*
 * A preferences tab page whose constructor loads its XAML and sets the given PreferencesViewModel
 * as its data context.
 */
using OBDAVIA.Wpf.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace OBDAVIA.Wpf.View {
  /// <summary>
  /// Interaction logic for PreferencesView.xaml
  /// </summary>
  internal partial class PreferencesView : TabItem {
    public PreferencesView(PreferencesViewModel viewModel) {
      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
