/*
 * Shows a vehicle editor that works on a copy of the caller's VehicleInformation and writes the
 * copy back only on Confirm. Fuel and transmission radio buttons are kept in step with the copy by
 * hand. The configuration list is read when the dialog is confirmed. A static recent-vehicles list
 * is shared by every instance: it is loaded from an XML file beside the user configuration once
 * per process, and it is rewritten whenever an entry is added, moved or removed. Focusing a spin
 * box opens a keypad popup bound to that spin box's value.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using Quarovel;
using Quarovel.Vehicle;
using Quarovel.Wpf;
using Quarovel.Wpf.Controls;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Xml;
using System.Xml.Serialization;

using WPFCommunityToolkit = CommunityToolkit.Mvvm.Input;

namespace OBDAVIA.Wpf.Dialogs;
[CommunityToolkit.Mvvm.ComponentModel.ObservableObject]
internal partial class VehicleDialog : VelbebexWindow {
    internal sealed class ConfigurationItem {
        public ConfigurationItem(ConfigurationKind kind) {
            Kind = kind;
        }
        public string DisplayName { get { return Kind.GetLocalizedString(); } }
        public ConfigurationKind Kind { get; }
    }
    /// <summary>
    /// Computed once: the folder of the per-user roaming-and-local exe configuration file, joined
    /// with vehicles.config.
    /// </summary>
    private readonly static string recentVehiclesFile = new FileInfo(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath).Directory!.FullName + Path.DirectorySeparatorChar + "vehicles.config";
    private readonly VehicleInformation info;
    /// <summary>
    /// Replacing VehicleInfo also raises change for SelectedCylinder. SelectedConfiguration gets no
    /// such notice, so Clear raises it itself.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(SelectedCylinder))]
    private VehicleInformation vehicleInfo;
    private readonly ObservableCollection<ConfigurationItem> configurations;
    private readonly IEnumerable<string> cylinderCounts;
    public VehicleDialog(VehicleInformation info) {
        vehicleInfo = new VehicleInformation();
        this.configurations = new ObservableCollection<ConfigurationItem>();
        cylinderCounts = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "10", "12", "14", "16" };
        ArgumentNullException.ThrowIfNull(info);
        this.info = info;
        // Edits go to this copy, so Cancel leaves the caller's object untouched.
        VehicleInfo.CopyFrom(info);
        // Recent is static, so the file is read only while the list is still empty, normally on
        // the first dialog of the process. A file the serializer cannot read throws
        // InvalidOperationException, which is swallowed, and Recent stays empty.
        if (Recent.Count == 0 && File.Exists(recentVehiclesFile)) {
            XmlSerializer serializer = new(typeof(VehicleInformation[]));
            using TextReader file = File.OpenText(recentVehiclesFile);
            using XmlReader reader = XmlReader.Create(file);
            try {
                if (serializer.Deserialize(reader) is IEnumerable<VehicleInformation> data) {
                    foreach (var item in data) {
                        Recent.Add(item);
                    }
                }
            } catch (InvalidOperationException) {
            }
        }

        // One item per enum value, in declaration order.
        foreach (ConfigurationKind kind in typeof(ConfigurationKind).GetEnumValues()) {
            configurations.Add(new ConfigurationItem(kind));
        }

        // Must come before the grid and list lookups below, because those controls are created
        // here.
        InitializeComponent();
        IEqualityComparer<VehicleInformation> comparer = EqualityComparer<VehicleInformation>.Default;
        // Equality comes from the default comparer of VehicleInformation. Single then expects
        // exactly one equal entry.
        if (Recent.Contains(this.VehicleInfo, comparer)) {
            VehicleInformation recentVehicle = Recent.Single(h => comparer.Equals(VehicleInfo, h));
            RecentVehicleList.SelectedItem = recentVehicle;
        }
        // A null transmission or fuel leaves its buttons as they were set in markup.
        InitRadioButtons();
    }
    public static IList<VehicleInformation> Recent { get; private set; } = new List<VehicleInformation>();
    public ObservableCollection<ConfigurationItem> Configurations { get { return configurations; } }
    public ConfigurationItem? SelectedConfiguration { get { return VehicleInfo.Configuration is { } kind ? Configurations.FirstOrDefault(h => h.Kind == kind) : null; } }
    public string SelectedCylinder {
        get { return VehicleInfo.Cylinders?.ToString() ?? string.Empty; }
        // Expects one of the CylinderCounts strings, for example "8" becomes 8. Null clears the
        // count, and a non-numeric string makes Int16.Parse throw.
        set { VehicleInfo.Cylinders = value switch { null => null, _ => Int16.Parse(value, NumberStyles.Integer) }; }
    }
    public IEnumerable<string> CylinderCounts { get { return cylinderCounts; } }
    private void InitRadioButtons() {
        if (VehicleInfo.Transmission is {} transmission) {
            foreach (RadioButton button in TransmissionGrid.Children) {
                // Each button's Tag must hold the enum value, or the cast throws.
                TransmissionKind kind = (TransmissionKind)button.Tag;
                button.IsChecked = kind == transmission;
            }
        }
        if (VehicleInfo.PrimaryFuel is {} primary) {
            foreach (RadioButton button in PrimaryFuelGrid.Children) {
                FuelKind kind = (FuelKind)button.Tag;
                button.IsChecked = kind == primary;
            }
        }
        if (VehicleInfo.SecondaryFuel is {} secondary) {
            foreach (RadioButton button in SecondaryFuelGrid.Children) {
                FuelKind kind = (FuelKind)button.Tag;
                button.IsChecked = kind == secondary;
            }
        }
    }
    [WPFCommunityToolkit.RelayCommand]
    private void Clear() {
        foreach (RadioButton button in PrimaryFuelGrid.Children) {
            button.IsChecked = false;
        }
        foreach (RadioButton button in SecondaryFuelGrid.Children) {
            button.IsChecked = false;
        }
        foreach (RadioButton button in TransmissionGrid.Children) {
            button.IsChecked = false;
        }
        // With no selection, the SelectionChanged handler does nothing, so the list does not
        // refill the form.
        RecentVehicleList.SelectedIndex = -1;
        // The unchecking above happens before this reset. The Checked handlers ignore unchecked
        // buttons, so they never write nulls.
        VehicleInfo = new VehicleInformation();
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedConfiguration)));
    }
    private void PrimaryFuel_Checked(object sender, RoutedEventArgs e) {
        // Only the button that became checked writes its value. Siblings unchecked by the group
        // change nothing.
        if (sender is ToggleButton { IsChecked: true } btn) {
            VehicleInfo.PrimaryFuel = (FuelKind)btn.Tag;
        }
    }
    private void SecondaryFuel_Checked(object sender, RoutedEventArgs e) {
        if (sender is ToggleButton { IsChecked: true } btn) {
            VehicleInfo.SecondaryFuel = (FuelKind)btn.Tag;
        }
    }
    private void Transmission_Checked(object sender, RoutedEventArgs e) {
        if (sender is ToggleButton { IsChecked: true } btn) {
            VehicleInfo.Transmission = (TransmissionKind)btn.Tag;
        }
    }
    private void RecentVehicleList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        if (sender is Selector { SelectedItem: VehicleInformation info }) {
            // Working on a copy keeps the stored recent entry unchanged until Confirm updates it.
            VehicleInformation newInfo = new VehicleInformation();
            newInfo.CopyFrom(info);
            VehicleInfo = newInfo;

            foreach (RadioButton button in PrimaryFuelGrid.Children) {
                FuelKind kind = (FuelKind)button.Tag;
                // Unlike InitRadioButtons, a null value here unchecks every button in the group.
                button.IsChecked = kind == VehicleInfo.PrimaryFuel;
            }
            foreach (RadioButton button in SecondaryFuelGrid.Children) {
                FuelKind kind = (FuelKind)button.Tag;
                button.IsChecked = kind == VehicleInfo.SecondaryFuel;
            }
            foreach (RadioButton button in TransmissionGrid.Children) {
                TransmissionKind kind = (TransmissionKind)button.Tag;
                button.IsChecked = kind == VehicleInfo.Transmission;
            }
            var configuration = VehicleInfo.Configuration;
            // A null configuration matches no item, so the list selection is cleared.
            if (configurations.SingleOrDefault(h => h.Kind == configuration) is { } item) {
                VehicleConfig.SelectedItem = item;
            } else {
                VehicleConfig.SelectedIndex = -1;
            }
        }
    }
    [WPFCommunityToolkit.RelayCommand]
    private void Cancel() {
        // The first cancel only closes the keypad. A second one closes the dialog.
        if (TenKeyPopup.IsOpen) {
            TenKeyPopup.IsOpen = false;
            return;
        }
        Close();
    }
    [WPFCommunityToolkit.RelayCommand]
    private void Confirm() {
        // The configuration list is bound one way, so its choice is read here.
        VehicleInfo.Configuration = (VehicleConfig.SelectedItem as ConfigurationItem)?.Kind;
        // Records the vehicle in the recent list before the caller's object is overwritten.
        UpdateInfo();
        // The caller's vehicle takes the edited values only now.
        info.CopyFrom(VehicleInfo);
        Close();
    }
    /// <summary>
    /// Removes the selected recent vehicle from the list and the file.
    /// </summary>
    private void RemoveButton_Click(object sender, RoutedEventArgs e) {
        if (RecentVehicleList.SelectedItem is VehicleInformation vehicle) {
            Recent.Remove(vehicle);
            // Recent is a plain list with no change notification, so the view must be refreshed by
            // hand.
            RecentVehicleList.Items.Refresh();
            SaveRecent();
        }
    }
    /// <summary>
    /// Opens the keypad beside the spin box, editing its value.
    /// </summary>
    private void SpinBox_GotFocus(object sender, RoutedEventArgs e) {
        // While the popup is open, further focus changes do not rebuild the keypad.
        if (sender is SpinBox spinBox && !TenKeyPopup.IsOpen) {
            TenKey tenKey = new() { Format = spinBox.Format, Right = spinBox.Right, Left = spinBox.Left };
            // The two-way binding pushes keypad entries straight into the spin box's Value.
            tenKey.SetBinding(TenKey.ValueProperty, new Binding(nameof(SpinBox.Value)) { Source = spinBox, Mode = BindingMode.TwoWay });
            TenKeyPopup.PlacementTarget = spinBox;
            TenKeyPopup.Child = tenKey;
            TenKeyPopup.IsOpen = true;
        }
    }
    private void TenKeyPopup_Closed(object sender, EventArgs e) {
        // Drops the popup's reference to the spin box it was placed beside.
        TenKeyPopup.PlacementTarget = null;
    }
    private void UpdateInfo() {
        // Only vehicles with a make, a model and a positive year are remembered.
        if (VehicleInfo.Make is not { Length: > 0 } || VehicleInfo.Model is not { Length: > 0 } || VehicleInfo.Year <= 0) {
            return;
        }
        try {
            IEqualityComparer<VehicleInformation> comparer = EqualityComparer<VehicleInformation>.Default;
            // Single throws InvalidOperationException when there is no equal entry, and also when
            // there are several. Either case takes the catch branch.
            VehicleInformation recentVehicle = Recent.Single(h => comparer.Equals(h, VehicleInfo));
            Recent.Remove(recentVehicle);
            // The existing instance takes the new values and moves to the front. For example, an
            // entry at index 3 becomes index 0 and the count stays the same.
            recentVehicle.CopyFrom(VehicleInfo);
            // Recent is replaced by a new list rather than changed in place.
            Recent = Recent.Prepend(recentVehicle).ToList();
        } catch (InvalidOperationException) {
            // Trims to 9 so that the prepend below leaves at most 10. For example, 10 entries drop
            // the last, leaving 9, then the prepend makes 10.
            while (Recent.Count >= 10) {
                Recent.Remove(Recent.Last());
            }
            // Stores the dialog's own working instance, not a copy.
            Recent = Recent.Prepend(VehicleInfo).ToList();
        }
        SaveRecent();
    }
    private static void SaveRecent() {
        // The user-level configuration folder exists only once the user settings have been saved.
        Directory.CreateDirectory(Path.GetDirectoryName(recentVehiclesFile)!);
        XmlSerializer serializer = new(typeof(VehicleInformation[]));
        using TextWriter file = File.CreateText(recentVehiclesFile);
        // Written as an array so it matches the type the constructor deserializes.
        serializer.Serialize(file, Recent.ToArray());
    }
}
