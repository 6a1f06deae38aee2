using System.Globalization;
using System.Windows.Documents;
using ElectricMotorTest.Properties;
using DRALAVEX.DeviceModel;

namespace ElectricMotorTest.Wpf;

/// <summary>
/// Interaction logic for PrintDocumentTemplate.xaml
/// </summary>
public partial class PrintDocumentTemplate : FlowDocument
{
    private readonly TestResult testResult;
    private readonly DeviceInformation deviceInfo;
    /// <summary>
    /// The temperature strings and the balance flag are kept in fields and do not change after the
    /// report is created.
    /// </summary>
    private readonly string temperature;
    private readonly string localRefTemp;
    private readonly string refTemp;
    private readonly bool outOfBalance;

    /// <summary>
    /// Initializes a new instance of the <see cref="PrintDocumentTemplate"/> object: the report of
    /// a finished test on the given device.
    /// </summary>
    /// <param name="testResult">The finished test.</param>
    /// <param name="deviceInfo">The device the test ran on.</param>
    public PrintDocumentTemplate(TestResult testResult, DeviceInformation deviceInfo)
    {
        this.testResult = testResult;
        this.deviceInfo = deviceInfo;
        this.temperature = string.Format(CultureInfo.CurrentCulture, "{0:F1} {1}", testResult.MeasuredTemperature, MilliohmTester.Properties.Resources.SymbolCelsius);
        this.localRefTemp = testResult.ReferenceTemperature.ToString("F1", CultureInfo.CurrentCulture);
        this.refTemp = this.localRefTemp + " " + MilliohmTester.Properties.Resources.SymbolCelsius;

        this.InitializeComponent();
        this.DataContext = this;
    }

    /// <summary>
    /// Gets the date the test was completed.
    /// </summary>
    public DateTime Date => this.testResult.TestDate;

    /// <summary>
    /// Gets the device temperature formatted for the current culture.
    /// </summary>
    public string Temperature => this.temperature;

    /// <summary>
    /// Gets the local reference temperature formatted for the current culture.
    /// </summary>
    public string LocalReferenceTemperature => this.localRefTemp;

    /// <summary>
    /// Gets the reference temperature formatted for the current culture.
    /// </summary>
    public string ReferenceTemperature => this.refTemp;

    /// <summary>
    /// Gets the device model code.
    /// </summary>
    public string Model => string.Format(CultureInfo.CurrentCulture, ElectricMotorTest.Properties.Resources.ReportModel, this.deviceInfo.Name);

    /// <summary>
    /// Gets the device serial number.
    /// </summary>
    public string Serial => string.Format(CultureInfo.CurrentCulture, ElectricMotorTest.Properties.Resources.ReportSerial, this.deviceInfo.SerialNumber);

    /// <summary>
    /// Gets the device calibration date.
    /// </summary>
    public string Calibration => string.Format(CultureInfo.CurrentCulture, "{0:d}", this.deviceInfo.CalibrationDate);

    /// <inheritdoc cref="TestResult.MeasuredUV"/>
    public double MeasuredUV => this.testResult.MeasuredUV;

    /// <inheritdoc cref="TestResult.MeasuredVW"/>
    public double MeasuredVW => this.testResult.MeasuredVW;

    /// <inheritdoc cref="TestResult.MeasuredWU"/>
    public double MeasuredWU => this.testResult.MeasuredWU;

    /// <inheritdoc cref="TestResult.CompensatedUV"/>
    public string CompensatedUV => string.Format(CultureInfo.CurrentCulture, ElectricMotorTest.Properties.Resources.ReportTemperatureCompensated, this.ReferenceTemperature, this.testResult.CompensatedUV.ToString("F1", CultureInfo.CurrentCulture));

    /// <inheritdoc cref="TestResult.CompensatedVW"/>
    public string CompensatedVW => string.Format(CultureInfo.CurrentCulture, ElectricMotorTest.Properties.Resources.ReportTemperatureCompensated, this.ReferenceTemperature, this.testResult.CompensatedVW.ToString("F1", CultureInfo.CurrentCulture));

    /// <inheritdoc cref="TestResult.CompensatedWU"/>
    public string CompensatedWU => string.Format(CultureInfo.CurrentCulture, ElectricMotorTest.Properties.Resources.ReportTemperatureCompensated, this.ReferenceTemperature, this.testResult.CompensatedWU.ToString("F1", CultureInfo.CurrentCulture));

    /// <inheritdoc cref="TestResult.CompensatedMaxDeviance"/>
    public bool IsOutOfBalance => this.outOfBalance;

    /// <inheritdoc cref="TestResult.MaxDeviance"/>
    public double MaxDeviance => this.testResult.MaxDeviance;

    /// <inheritdoc cref="TestResult.CompensatedMaxDeviance"/>
    public double CompensatedMaxDeviance => this.testResult.CompensatedMaxDeviance;

    /// <inheritdoc cref="TestResult.MaxPercentDeviance"/>
    public double MaxPercentDeviance => this.testResult.MaxPercentDeviance;
}
