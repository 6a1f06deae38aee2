/*
 * Mirrors three user settings (measurement units, theme and side panel position) as groups of bool
 * properties, one per option. The constructor reads each setting once and raises only the flag
 * that matches it. After that, each generated property's change hook writes its option back to the
 * shared settings object when that flag turns true.
 */
using OBDAVIA.Wpf.Preferences;
using CommunityToolkit.Mvvm.ComponentModel;
using Quarovel;
using System;

namespace OBDAVIA.Wpf.ViewModel
{
    [ObservableObject]
    public partial class PreferencesViewModel
    {
        /// <summary>
        /// Every change hook writes straight into this object, and there is no separate save step
        /// here.
        /// </summary>
        private readonly IUserApplicationSettings settings;

        [ObservableProperty]
        private bool isMetric;

        [ObservableProperty]
        private bool isSystem;

        [ObservableProperty]
        private bool isImperial;

        [ObservableProperty]
        private bool isLight;

        [ObservableProperty]
        private bool isDark;

        [ObservableProperty]
        private bool isSidePanelLeft;

        [ObservableProperty]
        private bool isSidePanelRight;

        public PreferencesViewModel(IUserApplicationSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings, "settings");
            this.settings = settings;
            // Assigning the fields instead of the generated properties skips the change hooks, so
            // construction reads the settings without writing them back. A value outside the
            // listed options leaves every flag in its group false. For example, Theme Dark gives
            // isLight false and isDark true.
            isMetric = settings.MeasurementUnitsSelection == MeasurementUnitsOption.Metric;
            isSystem = settings.MeasurementUnitsSelection == MeasurementUnitsOption.System;
            isImperial = settings.MeasurementUnitsSelection == MeasurementUnitsOption.Imperial;
            isLight = settings.Theme == ApplicationTheme.Light;
            isDark = settings.Theme == ApplicationTheme.Dark;
            isSidePanelLeft = settings.SidePanelPosition == SidePanelPosition.Left;
            isSidePanelRight = settings.SidePanelPosition == SidePanelPosition.Right;
        }

        partial void OnIsMetricChanged(bool value)
        {
            // Only a flag becoming true writes a value, and a flag turning false is ignored.
            // Setting IsMetric to false on its own therefore leaves the stored unit unchanged.
            if (value)
            {
                settings.MeasurementUnitsSelection = MeasurementUnitsOption.Metric;
            }
        }

        partial void OnIsSystemChanged(bool value)
        {
            if (value)
            {
                settings.MeasurementUnitsSelection = MeasurementUnitsOption.System;
            }
        }

        partial void OnIsImperialChanged(bool value)
        {
            if (value)
            {
                settings.MeasurementUnitsSelection = MeasurementUnitsOption.Imperial;
            }
        }

        partial void OnIsLightChanged(bool value)
        {
            // This follows the same rule as the unit hooks: clearing IsLight alone keeps the
            // stored theme.
            if (value)
            {
                settings.Theme = ApplicationTheme.Light;
            }
        }

        partial void OnIsDarkChanged(bool value)
        {
            if (value)
            {
                settings.Theme = ApplicationTheme.Dark;
            }
        }

        partial void OnIsSidePanelLeftChanged(bool value)
        {
            // Clearing IsSidePanelLeft without setting IsSidePanelRight leaves the stored position
            // as Left.
            if (value)
            {
                settings.SidePanelPosition = SidePanelPosition.Left;
            }
        }

        partial void OnIsSidePanelRightChanged(bool value)
        {
            if (value)
            {
                settings.SidePanelPosition = SidePanelPosition.Right;
            }
        }
    }
}
