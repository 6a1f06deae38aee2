/*
 * Side panel that puts the language, preferences and startup settings tabs into one tab control,
 * in that order, and exposes a localized caption. SelectTab switches to the tab whose type matches
 * a given view type.
 */
using Quarovel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBDAVIA.Wpf.View {
  internal partial class SettingsView : Border, ISidePanel {
    public string Caption => StringResources.GetString(Strings.SETTINGS);

    public SettingsView(LanguageSettingsView languageSettings, PreferencesView preferences, StartupSettingsView startupSettings) {
      this.InitializeComponent();
      this.tabControl.Items.Add(languageSettings);
      this.tabControl.Items.Add(preferences);
      this.tabControl.Items.Add(startupSettings);
    }

    /// <summary>
    /// A null type, or a type that is not a TabItem, selects the first tab. If several tabs match,
    /// the last one stays selected; if none match, the selection is left unchanged.
    /// </summary>
    public void SelectTab(Type viewType) {
      if (viewType != null && typeof(TabItem).IsAssignableFrom(viewType)) {
        foreach (TabItem tabItem in this.tabControl.Items.Cast<TabItem>().Where(item => viewType.IsInstanceOfType(item))) {
          this.tabControl.SelectedItem = tabItem;
        }
      } else {
        this.tabControl.SelectedIndex = 0;
      }
    }
  }
}
