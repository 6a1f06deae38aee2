namespace ElectricMotorTest.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.3.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool MeasureTemperature {
            get {
                return ((bool)(this["MeasureTemperature"]));
            }
            set {
                this["MeasureTemperature"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool EnablePreCheck {
            get {
                return ((bool)(this["EnablePreCheck"]));
            }
            set {
                this["EnablePreCheck"] = value;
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
        [global::System.Configuration.DefaultSettingValue("Star")]
        public global::MilliohmTester.WindingConnection MotorWinding {
            get {
                return ((global::MilliohmTester.WindingConnection)(this["MotorWinding"]));
            }
            set {
                this["MotorWinding"] = value;
            }
        }
    }
}
