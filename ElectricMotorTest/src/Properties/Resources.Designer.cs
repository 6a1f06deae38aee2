namespace ElectricMotorTest.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElectricMotorTest.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ButtonAccept {
            get {
                return ResourceManager.GetString("ButtonAccept", resourceCulture);
            }
        }
        
        public static string ButtonRunning {
            get {
                return ResourceManager.GetString("ButtonRunning", resourceCulture);
            }
        }
        
        public static string ButtonStopped {
            get {
                return ResourceManager.GetString("ButtonStopped", resourceCulture);
            }
        }
        
        public static string ButtonTestSetup {
            get {
                return ResourceManager.GetString("ButtonTestSetup", resourceCulture);
            }
        }
        
        public static string ErrorCanceled {
            get {
                return ResourceManager.GetString("ErrorCanceled", resourceCulture);
            }
        }
        
        public static string ErrorCheckProbe {
            get {
                return ResourceManager.GetString("ErrorCheckProbe", resourceCulture);
            }
        }
        
        public static string ErrorClipConnection {
            get {
                return ResourceManager.GetString("ErrorClipConnection", resourceCulture);
            }
        }
        
        public static string ErrorFailedConnection {
            get {
                return ResourceManager.GetString("ErrorFailedConnection", resourceCulture);
            }
        }
        
        public static string ErrorLostConnection {
            get {
                return ResourceManager.GetString("ErrorLostConnection", resourceCulture);
            }
        }
        
        public static string ErrorPhaseResistance {
            get {
                return ResourceManager.GetString("ErrorPhaseResistance", resourceCulture);
            }
        }
        
        public static string ErrorReconnect {
            get {
                return ResourceManager.GetString("ErrorReconnect", resourceCulture);
            }
        }
        
        public static string ErrorTemperatureRangeAccuracy {
            get {
                return ResourceManager.GetString("ErrorTemperatureRangeAccuracy", resourceCulture);
            }
        }
        
        public static string HazardousVoltageAcceptance {
            get {
                return ResourceManager.GetString("HazardousVoltageAcceptance", resourceCulture);
            }
        }
        
        public static string HazardousVoltageAcceptanceBullet1 {
            get {
                return ResourceManager.GetString("HazardousVoltageAcceptanceBullet1", resourceCulture);
            }
        }
        
        public static string HazardousVoltageAcceptanceBullet2 {
            get {
                return ResourceManager.GetString("HazardousVoltageAcceptanceBullet2", resourceCulture);
            }
        }
        
        public static string HazardousVoltageAcceptanceBullet3 {
            get {
                return ResourceManager.GetString("HazardousVoltageAcceptanceBullet3", resourceCulture);
            }
        }
        
        public static string HazardousVoltageAcceptanceBullet4 {
            get {
                return ResourceManager.GetString("HazardousVoltageAcceptanceBullet4", resourceCulture);
            }
        }
        
        public static string HazardousVoltageBullet1 {
            get {
                return ResourceManager.GetString("HazardousVoltageBullet1", resourceCulture);
            }
        }
        
        public static string HazardousVoltageBullet2 {
            get {
                return ResourceManager.GetString("HazardousVoltageBullet2", resourceCulture);
            }
        }
        
        public static string HazardousVoltageBullet3 {
            get {
                return ResourceManager.GetString("HazardousVoltageBullet3", resourceCulture);
            }
        }
        
        public static string HazardousVoltageBullet4 {
            get {
                return ResourceManager.GetString("HazardousVoltageBullet4", resourceCulture);
            }
        }
        
        public static string HazardousVoltageDescription {
            get {
                return ResourceManager.GetString("HazardousVoltageDescription", resourceCulture);
            }
        }
        
        public static string HazardousVoltageHeader {
            get {
                return ResourceManager.GetString("HazardousVoltageHeader", resourceCulture);
            }
        }
        
        public static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }
        
        public static string PrintDocumentName {
            get {
                return ResourceManager.GetString("PrintDocumentName", resourceCulture);
            }
        }
        
        public static string ReportCalibration {
            get {
                return ResourceManager.GetString("ReportCalibration", resourceCulture);
            }
        }
        
        public static string ReportDeviceInformation {
            get {
                return ResourceManager.GetString("ReportDeviceInformation", resourceCulture);
            }
        }
        
        public static string ReportDisabled {
            get {
                return ResourceManager.GetString("ReportDisabled", resourceCulture);
            }
        }
        
        public static string ReportMeasuredResistance {
            get {
                return ResourceManager.GetString("ReportMeasuredResistance", resourceCulture);
            }
        }
        
        public static string ReportMeasuredTemperature {
            get {
                return ResourceManager.GetString("ReportMeasuredTemperature", resourceCulture);
            }
        }
        
        public static string ReportModel {
            get {
                return ResourceManager.GetString("ReportModel", resourceCulture);
            }
        }
        
        public static string ReportNotApplicable {
            get {
                return ResourceManager.GetString("ReportNotApplicable", resourceCulture);
            }
        }
        
        public static string ReportReferenceTemperature {
            get {
                return ResourceManager.GetString("ReportReferenceTemperature", resourceCulture);
            }
        }
        
        public static string ReportSerial {
            get {
                return ResourceManager.GetString("ReportSerial", resourceCulture);
            }
        }
        
        public static string ReportTemperatureCompensated {
            get {
                return ResourceManager.GetString("ReportTemperatureCompensated", resourceCulture);
            }
        }
        
        public static string ReportTitle {
            get {
                return ResourceManager.GetString("ReportTitle", resourceCulture);
            }
        }
        
        public static string ReportVehcileEcuModel {
            get {
                return ResourceManager.GetString("ReportVehcileEcuModel", resourceCulture);
            }
        }
        
        public static string ReportVehicleCapacity {
            get {
                return ResourceManager.GetString("ReportVehicleCapacity", resourceCulture);
            }
        }
        
        public static string ReportVehicleConfiguration {
            get {
                return ResourceManager.GetString("ReportVehicleConfiguration", resourceCulture);
            }
        }
        
        public static string ReportVehicleCylinders {
            get {
                return ResourceManager.GetString("ReportVehicleCylinders", resourceCulture);
            }
        }
        
        public static string ReportVehicleDetails {
            get {
                return ResourceManager.GetString("ReportVehicleDetails", resourceCulture);
            }
        }
        
        public static string ReportVehicleEcuMake {
            get {
                return ResourceManager.GetString("ReportVehicleEcuMake", resourceCulture);
            }
        }
        
        public static string ReportVehicleEngineCode {
            get {
                return ResourceManager.GetString("ReportVehicleEngineCode", resourceCulture);
            }
        }
        
        public static string ReportVehicleGeneration {
            get {
                return ResourceManager.GetString("ReportVehicleGeneration", resourceCulture);
            }
        }
        
        public static string ReportVehicleMake {
            get {
                return ResourceManager.GetString("ReportVehicleMake", resourceCulture);
            }
        }
        
        public static string ReportVehicleModel {
            get {
                return ResourceManager.GetString("ReportVehicleModel", resourceCulture);
            }
        }
        
        public static string ReportVehiclePrimaryFuel {
            get {
                return ResourceManager.GetString("ReportVehiclePrimaryFuel", resourceCulture);
            }
        }
        
        public static string ReportVehicleSecondaryFuel {
            get {
                return ResourceManager.GetString("ReportVehicleSecondaryFuel", resourceCulture);
            }
        }
        
        public static string ReportVehicleTransmission {
            get {
                return ResourceManager.GetString("ReportVehicleTransmission", resourceCulture);
            }
        }
        
        public static string ReportVehicleVin {
            get {
                return ResourceManager.GetString("ReportVehicleVin", resourceCulture);
            }
        }
        
        public static string ReportVehicleYear {
            get {
                return ResourceManager.GetString("ReportVehicleYear", resourceCulture);
            }
        }
        
        public static string ResultsCompensatedMaxDeviance {
            get {
                return ResourceManager.GetString("ResultsCompensatedMaxDeviance", resourceCulture);
            }
        }
        
        public static string ResultsMaxDeviance {
            get {
                return ResourceManager.GetString("ResultsMaxDeviance", resourceCulture);
            }
        }
        
        public static string ResultsPercentMaxDeviance {
            get {
                return ResourceManager.GetString("ResultsPercentMaxDeviance", resourceCulture);
            }
        }
        
        public static string ResultsPhaseResistanceBalance {
            get {
                return ResourceManager.GetString("ResultsPhaseResistanceBalance", resourceCulture);
            }
        }
        
        public static string SettingOff {
            get {
                return ResourceManager.GetString("SettingOff", resourceCulture);
            }
        }
        
        public static string SettingOn {
            get {
                return ResourceManager.GetString("SettingOn", resourceCulture);
            }
        }
        
        public static string SettingPretestClipCheck {
            get {
                return ResourceManager.GetString("SettingPretestClipCheck", resourceCulture);
            }
        }
        
        public static string SettingTemperatureMeasurement {
            get {
                return ResourceManager.GetString("SettingTemperatureMeasurement", resourceCulture);
            }
        }
        
        public static string SettingTipPretestClipCheck {
            get {
                return ResourceManager.GetString("SettingTipPretestClipCheck", resourceCulture);
            }
        }
        
        public static string SettingWindingConnection {
            get {
                return ResourceManager.GetString("SettingWindingConnection", resourceCulture);
            }
        }
        
        public static string SettingWindingDelta {
            get {
                return ResourceManager.GetString("SettingWindingDelta", resourceCulture);
            }
        }
        
        public static string SettingWindingStar {
            get {
                return ResourceManager.GetString("SettingWindingStar", resourceCulture);
            }
        }
        
        public static string StatusCanceledTryAgain {
            get {
                return ResourceManager.GetString("StatusCanceledTryAgain", resourceCulture);
            }
        }
        
        public static string StatusClipConnectionCheck {
            get {
                return ResourceManager.GetString("StatusClipConnectionCheck", resourceCulture);
            }
        }
        
        public static string StatusPleaseWait {
            get {
                return ResourceManager.GetString("StatusPleaseWait", resourceCulture);
            }
        }
        
        public static string StatusPressStartTest {
            get {
                return ResourceManager.GetString("StatusPressStartTest", resourceCulture);
            }
        }
        
        public static string StatusReadTemp {
            get {
                return ResourceManager.GetString("StatusReadTemp", resourceCulture);
            }
        }
        
        public static string StatusTestComplete {
            get {
                return ResourceManager.GetString("StatusTestComplete", resourceCulture);
            }
        }
        
        public static string StatusTestingUV {
            get {
                return ResourceManager.GetString("StatusTestingUV", resourceCulture);
            }
        }
        
        public static string StatusTestingUW {
            get {
                return ResourceManager.GetString("StatusTestingUW", resourceCulture);
            }
        }
        
        public static string StatusTestingVU {
            get {
                return ResourceManager.GetString("StatusTestingVU", resourceCulture);
            }
        }
        
        public static string StatusTestingVW {
            get {
                return ResourceManager.GetString("StatusTestingVW", resourceCulture);
            }
        }
        
        public static string StatusTestingWU {
            get {
                return ResourceManager.GetString("StatusTestingWU", resourceCulture);
            }
        }
        
        public static string StatusTestingWV {
            get {
                return ResourceManager.GetString("StatusTestingWV", resourceCulture);
            }
        }
        
        public static string StatusTestInProgress {
            get {
                return ResourceManager.GetString("StatusTestInProgress", resourceCulture);
            }
        }
        
        public static string StatusTestNotStarted {
            get {
                return ResourceManager.GetString("StatusTestNotStarted", resourceCulture);
            }
        }
        
        public static string StatusTestReady {
            get {
                return ResourceManager.GetString("StatusTestReady", resourceCulture);
            }
        }
        
        public static string SymbolPercent {
            get {
                return ResourceManager.GetString("SymbolPercent", resourceCulture);
            }
        }
    }
}
