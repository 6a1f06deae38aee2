/*
 * Declares contracts for user preferences and plugin loading: one interface lets a component
 * request that a plugin be loaded, another exposes settings as properties with events raised
 * around a setting change, and two enums give side-panel placement and measurement units.
 */
using System;


namespace OBDAVIA.Wpf
{


    public interface IPluginSelector
    {
        event EventHandler<LoadPluginRequestedEventArgs> LoadPluginRequested;
    }
}


namespace OBDAVIA.Wpf
{
    using OBDAVIA.Wpf.Preferences;
    using System.Globalization;

    public interface IUserApplicationSettings {
        event System.EventHandler<UserSettingChangingEventArgs> UserSettingChanging;
        event System.EventHandler<UserSettingChangedEventArgs> UserSettingChanged;

        /// <summary>
        /// These have only getters, so callers can read these modes but not switch them through
        /// this interface.
        /// </summary>
        bool SafeMode {
            get;
        }
        bool DemoMode {
            get;
        }
        MeasurementUnitsOption MeasurementUnitsSelection {
            get; set;
        }
        System.Guid StartupPlugin {
            get; set;
        }
        Quarovel.ApplicationTheme Theme {
            get; set;
        }
        OBDAVIA.Wpf.SidePanelPosition SidePanelPosition {
            get; set;
        }
        System.Globalization.CultureInfo ApplicationCulture {
            get; set;
        }
    }


    public enum SidePanelPosition {
        Left = 0,
        Right = 1,
    }
}


namespace OBDAVIA.Wpf.Preferences {
    public enum MeasurementUnitsOption {
        /// <summary>
        /// Its value is zero, so an unassigned field of this type reads as System.
        /// </summary>
        System = 0,
        Metric = 1,
        Imperial = 2,
    }
}
