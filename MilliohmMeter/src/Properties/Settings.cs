namespace MilliohmMeter.Properties {
    
    
    /// <summary>
    /// The meter's saved choices: the chart's range modes, the winding conductor and the units of
    /// the temperature.
    /// </summary>
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Configuration.DefaultSettingValue("Auto")]
        public global::MilliohmMeter.RangeMode ResistanceRangeMode {
            get {
                return ((global::MilliohmMeter.RangeMode)(this["ResistanceRangeMode"]));
            }
            set {
                this["ResistanceRangeMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Configuration.DefaultSettingValue("Auto")]
        public global::MilliohmMeter.RangeMode TemperatureRangeMode {
            get {
                return ((global::MilliohmMeter.RangeMode)(this["TemperatureRangeMode"]));
            }
            set {
                this["TemperatureRangeMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Configuration.DefaultSettingValue("9657c670-f627-4ea7-add9-6bb35e93a600")]
        public global::System.Guid WindingConductor {
            get {
                return ((global::System.Guid)(this["WindingConductor"]));
            }
            set {
                this["WindingConductor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Configuration.DefaultSettingValue("Metric")]
        public global::Quarovel.MeasurementUnits MeasurementUnits {
            get {
                return ((global::Quarovel.MeasurementUnits)(this["MeasurementUnits"]));
            }
            set {
                this["MeasurementUnits"] = value;
            }
        }
    }
}
