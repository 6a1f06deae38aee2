/*
 * Shows one button per registered plug-in, ordered by DisplayPriority, and raises
 * LoadPluginRequested with that plug-in's Id when its button's command runs. The list is built
 * from the plug-in manager's collection at construction and rebuilt from scratch whenever that
 * collection reports any change. Button colours come from application resources by index and wrap
 * back to the first pair when the next ButtonColor key is missing.
 */
using CommunityToolkit.Mvvm.Input;
using Quarovel.Plugins.Generic;
using Quarovel.Wpf.Plugins;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

internal class PluginButtonItem {
  public Guid Id { get; init; }    
  public string Caption { get; init; }
  public int DisplayPriority { get; init; }
  public ICommand Command { get; init; }
  public Color BaseColor { get; init; }
  public Color GradientColor { get; init; }
  public ImageSource Icon { get; init; }

}

namespace OBDAVIA.Wpf.View {
  internal partial class HomeView : UserControl, IPluginSelector {
    private readonly IPluginManager<IQuarovelWpfPluginDescriptor> pluginManager;
    private readonly ResourceDictionary resources;

    public event EventHandler<LoadPluginRequestedEventArgs> LoadPluginRequested; // Gets raised when a button is clicked

    /// <summary>
    /// The bound collection is only ever cleared and refilled as a whole, never edited item by
    /// item.
    /// </summary>
    private readonly ObservableCollection<PluginButtonItem> pluginButtonItems = new();
    public ObservableCollection<PluginButtonItem> PluginButtonItems {
      get => pluginButtonItems;
    }
    public HomeView(IPluginManager<IQuarovelWpfPluginDescriptor> pluginManager) {
      this.pluginManager = pluginManager;
      this.resources = Application.Current.Resources;
      this.InitializeComponent();
      ((System.Collections.Specialized.INotifyCollectionChanged)pluginManager.Plugins).CollectionChanged += Plugins_CollectionChanged;
      this.CreatePluginButtons();
    }
    private void CreatePluginButtons() {
      // Load in new plugins.
      int colorIndex = 0;
      foreach (IQuarovelWpfPluginDescriptor plugin in this.pluginManager.Plugins.OrderBy(plugin => plugin.DisplayPriority)) {
        pluginButtonItems.Add(new PluginButtonItem {
          Id = plugin.Id,
          Caption = plugin.Name,
          DisplayPriority = plugin.DisplayPriority,
          Command = new RelayCommand(() => this.LoadPluginRequested?.Invoke(this, new LoadPluginRequestedEventArgs(plugin.Id))),
          BaseColor = (Color)resources[$"ButtonColor{colorIndex}"],
          GradientColor = (Color)resources[$"ButtonGradientColor{colorIndex}"],
          Icon = plugin.Icon
        });
        colorIndex++;
        // With ButtonColor0 to ButtonColor2 defined, five plug-ins get indices 0, 1, 2, 0, 1. Only
        // the ButtonColor key is checked, so each index also needs a matching ButtonGradientColor
        // entry, or unboxing the null lookup throws.
        if (resources[$"ButtonColor{colorIndex}"] == null) {
          colorIndex = 0;
        }
      }
    }
  }
  internal partial class HomeView {
    #region Event Handlers
    private void Plugins_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
      // Rebuilding restarts the colour index at 0 and re-sorts by priority, so existing buttons
      // may change colour.
      pluginButtonItems.Clear();
      CreatePluginButtons();
    }
    #endregion
  }
}
