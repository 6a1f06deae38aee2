namespace OBDAVIA.Wpf.Properties {
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute(
            "Microsoft.Performance",
            "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }


        [global::System.ComponentModel.EditorBrowsableAttribute(
            global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager(
                        "OBDAVIA.Wpf.Properties.Resources",
                        typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(
            global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }

        public static string AboutNoDevice {
            get {
                return ResourceManager.GetString("AboutNoDevice", resourceCulture);
            }
        }

        public static string AboutSoftware {
            get {
                return ResourceManager.GetString("AboutSoftware", resourceCulture);
            }
        }

        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }

        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string CemInternal {
            get {
                return ResourceManager.GetString("CemInternal", resourceCulture);
            }
        }

        public static string DarkMode {
            get {
                return ResourceManager.GetString("DarkMode", resourceCulture);
            }
        }

        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }

        public static string DemoMode {
            get {
                return ResourceManager.GetString("DemoMode", resourceCulture);
            }
        }

        public static string DriverVersion {
            get {
                return ResourceManager.GetString("DriverVersion", resourceCulture);
            }
        }

        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }

        public static string Imperial {
            get {
                return ResourceManager.GetString("Imperial", resourceCulture);
            }
        }

        public static string Landscape {
            get {
                return ResourceManager.GetString("Landscape", resourceCulture);
            }
        }

        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        public static string LegalNotices {
            get {
                return ResourceManager.GetString("LegalNotices", resourceCulture);
            }
        }

        public static string LicenseText {
            get {
                return ResourceManager.GetString("LicenseText", resourceCulture);
            }
        }

        public static string LightMode {
            get {
                return ResourceManager.GetString("LightMode", resourceCulture);
            }
        }

        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }

        public static string MeasurementSystem {
            get {
                return ResourceManager.GetString("MeasurementSystem", resourceCulture);
            }
        }

        public static string Metric {
            get {
                return ResourceManager.GetString("Metric", resourceCulture);
            }
        }

        public static System.Drawing.Icon OBDAVIAIcon {
            get {
                object obj = ResourceManager.GetObject("OBDAVIAIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static string Model {
            get {
                return ResourceManager.GetString("Model", resourceCulture);
            }
        }

        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        public static string PageOrientation {
            get {
                return ResourceManager.GetString("PageOrientation", resourceCulture);
            }
        }

        public static string Portrait {
            get {
                return ResourceManager.GetString("Portrait", resourceCulture);
            }
        }

        public static string Preferences {
            get {
                return ResourceManager.GetString("Preferences", resourceCulture);
            }
        }

        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }

        public static string PrintDocumentName {
            get {
                return ResourceManager.GetString("PrintDocumentName", resourceCulture);
            }
        }

        public static string Printer {
            get {
                return ResourceManager.GetString("Printer", resourceCulture);
            }
        }

        public static string PrinterProperties {
            get {
                return ResourceManager.GetString("PrinterProperties", resourceCulture);
            }
        }

        public static string PrintPreview {
            get {
                return ResourceManager.GetString("PrintPreview", resourceCulture);
            }
        }

        public static double RangeBoxWidth {
            get {
                object obj = ResourceManager.GetObject("RangeBoxWidth", resourceCulture);
                return ((double)(obj));
            }
        }

        public static double VehicleDetailsWidth {
            get {
                object obj = ResourceManager.GetObject("VehicleDetailsWidth", resourceCulture);
                return ((double)(obj));
            }
        }
        public static string ReloadCaption {
            get {
                return ResourceManager.GetString("ReloadCaption", resourceCulture);
            }
        }

        public static string ReloadPrompt {
            get {
                return ResourceManager.GetString("ReloadPrompt", resourceCulture);
            }
        }

        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }

        public static string SafeMode {
            get {
                return ResourceManager.GetString("SafeMode", resourceCulture);
            }
        }

        public static string SafetyGuide {
            get {
                return ResourceManager.GetString("SafetyGuide", resourceCulture);
            }
        }

        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        public static string SelectTheme {
            get {
                return ResourceManager.GetString("SelectTheme", resourceCulture);
            }
        }

        public static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }

        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        public static string SidePanelPosition {
            get {
                return ResourceManager.GetString("SidePanelPosition", resourceCulture);
            }
        }

        public static string SoftwareVersion {
            get {
                return ResourceManager.GetString("SoftwareVersion", resourceCulture);
            }
        }

        public static string Startup {
            get {
                return ResourceManager.GetString("Startup", resourceCulture);
            }
        }

        public static string UnitsCubicInches {
            get {
                return ResourceManager.GetString("UnitsCubicInches", resourceCulture);
            }
        }

        public static string UnitsLiters {
            get {
                return ResourceManager.GetString("UnitsLiters", resourceCulture);
            }
        }

        public static string VehcileEcuModel {
            get {
                return ResourceManager.GetString("VehcileEcuModel", resourceCulture);
            }
        }

        public static string VehicleCapacity {
            get {
                return ResourceManager.GetString("VehicleCapacity", resourceCulture);
            }
        }

        public static string VehicleClearDetails {
            get {
                return ResourceManager.GetString("VehicleClearDetails", resourceCulture);
            }
        }

        public static string VehicleConfiguration {
            get {
                return ResourceManager.GetString("VehicleConfiguration", resourceCulture);
            }
        }

        public static string VehicleCylinders {
            get {
                return ResourceManager.GetString("VehicleCylinders", resourceCulture);
            }
        }

        public static string VehicleDetails {
            get {
                return ResourceManager.GetString("VehicleDetails", resourceCulture);
            }
        }

        public static string VehicleEcuMake {
            get {
                return ResourceManager.GetString("VehicleEcuMake", resourceCulture);
            }
        }

        public static string VehicleEngineCode {
            get {
                return ResourceManager.GetString("VehicleEngineCode", resourceCulture);
            }
        }

        public static string VehicleGeneration {
            get {
                return ResourceManager.GetString("VehicleGeneration", resourceCulture);
            }
        }

        public static string VehicleMake {
            get {
                return ResourceManager.GetString("VehicleMake", resourceCulture);
            }
        }

        public static string VehicleModel {
            get {
                return ResourceManager.GetString("VehicleModel", resourceCulture);
            }
        }

        public static string VehiclePrimaryFuel {
            get {
                return ResourceManager.GetString("VehiclePrimaryFuel", resourceCulture);
            }
        }

        public static string VehicleRecentVehicles {
            get {
                return ResourceManager.GetString("VehicleRecentVehicles", resourceCulture);
            }
        }

        public static string VehicleSecondaryFuel {
            get {
                return ResourceManager.GetString("VehicleSecondaryFuel", resourceCulture);
            }
        }

        public static string VehicleTransmission {
            get {
                return ResourceManager.GetString("VehicleTransmission", resourceCulture);
            }
        }

        public static string VehicleVin {
            get {
                return ResourceManager.GetString("VehicleVin", resourceCulture);
            }
        }

        public static string VehicleYear {
            get {
                return ResourceManager.GetString("VehicleYear", resourceCulture);
            }
        }

        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }

        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
