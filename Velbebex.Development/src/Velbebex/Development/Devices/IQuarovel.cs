using System;
using System.Collections.Generic;

namespace Velbebex.Development.Devices;

/// <summary>
/// Each pair has both orders (AB and BA), so the order of the letters carries meaning.
/// </summary>
public enum RelaySetting
{
    IDLE = 0,
    CH_AB = 1,
    CH_BA = 2,
    CH_AC = 3,
    CH_CA = 4,
    CH_BC = 5,
    CH_CB = 6,
    ReferenceResistor = 7,
    DisconnectPhaseU = 8,
    DisconnectPhaseV = 9,
    DisconnectPhaseW = 10
}

public enum LedState
{
    Off = 0,
    Red = 2,
    Green = 4,
    /// <summary>
    /// Red and Green are single bits, so Both is 6 and a state can be tested bit by bit.
    /// </summary>
    Both = Red | Green
}

/// <summary>
/// Several names share a value (MODE_WL24 and GC_2T_EN are both 0x0100), so converting a value back
/// to a name is ambiguous.
/// </summary>
public enum ADCWriteContents
{
    MODE_WL24 = 0x0100,

    /// <summary>
    /// The low byte steps by 4 per doubling of the oversampling ratio, from 0x02 at 128 to 0x1E at
    /// the maximum.
    /// </summary>
    CLK_ALLCHS_OSR128 = 0x0F02,
    CLK_ALLCHS_OSR256 = 0x0F06,
    CLK_ALLCHS_OSR512 = 0x0F0A,
    CLK_ALLCHS_OSR1024 = 0x0F0E,
    CLK_ALLCHS_OSR2048 = 0x0F12,
    CLK_ALLCHS_OSR4096 = 0x0F16,
    CLK_ALLCHS_OSR8192 = 0x0F1A,
    CLK_ALLCHS_OSRMAX = 0x0F1E,

    GAIN_ALL2 = 0x1111,
    RESERVED = 0x0000,

    /// <summary>
    /// Odd high bytes 0x01 to 0x17 step by 2 per doubling of the chop count.
    /// </summary>
    GC_2T_EN = 0x0100,
    GC_4T_EN = 0x0300,
    GC_8T_EN = 0x0500,
    GC_16T_EN = 0x0700,
    GC_32T_EN = 0x0900,
    GC_64T_EN = 0x0B00,
    GC_128T_EN = 0x0D00,
    GC_256T_EN = 0x0F00,
    GC_512T_EN = 0x1100,
    GC_1024T_EN = 0x1300,
    GC_2048T_EN = 0x1500,
    GC_4096T_EN = 0x1700,
    GLOBALCHOP_DISABLE = 0x1600,

    /// <summary>
    /// Per-channel input selectors, small enough to be combined into a larger word.
    /// </summary>
    CHx_NegTestSig = 0x03,
    CHx_PosTestSig = 0x02,
    CHx_ADCInputs = 0x00,
    CHx_ShortInputs = 0x01
}

/// <summary>
/// One array per channel, read together with a temperature sample.
/// </summary>
public delegate void DataReady(int[][] data, double temperature);

public interface IQuarovel : IDisposable
{
    DRALAVEX.DeviceModel.DeviceStates State { get; }
    DRALAVEX.DeviceModel.DeviceInformation DeviceInformation { get; }
    DRALAVEX.DeviceModel.DriverInformation DriverInformation { get; }
    RelaySetting CurrentRelay { get; }

    void Open();
    void Close();
    void InitialiseConfigRegisters();
    void SetRelays(RelaySetting channel);
    IEnumerable<CalibrationResult> ADCCalibration();

    /// <summary>
    /// Pulls back <paramref name="numberOfReadings"/> reading from the ADC channel on the Quarovel<br/>
    /// Assigns driver frequency for OSR and ADC misc. configuration
    /// </summary>
    /// <remarks>
    /// The readings are returned to the client as raw 4-byte readings converted to <see cref="int"/>s<br/> 
    /// The readings as well as the ADC itself should be calibrated prior to usage
    /// </remarks>
    /// <returns>
    /// An array of <c>Ints</c>, where 
    /// <c>retVal[thisPass][thisReading]</c> = result of the ADC
    /// </returns>
    int[][] GetAdcReadings(int numberOfReadings);
    /// <summary>
    /// Pulls back <paramref name="numberOfReadings"/> reading from the ADC channel on the Quarovel
    /// Assigns driver frequency for OSR and ADC misc. configuration
    /// </summary>
    /// <remarks>
    /// The readings are returned to the client as raw 4-byte readings converted to <see cref="int"/>s<br/>
    /// The readings as well as the ADC itself should be calibrated prior to usage
    /// </remarks>
    /// <param name="token">Token by which to cancel operation; throws</param>
    /// <returns>
    /// An array of <c>Ints</c>, where 
    /// <c>retVal[thisPass][thisReading]</c> = result of the ADC
    /// </returns>
    int[][] GetAdcReadings(int numberOfReadings, System.Threading.CancellationToken token);
    /// <summary>
    /// Pulls back <paramref name="numberOfReadings"/> reading from the ADC channel on the Quarovel
    /// The inductance arguments set how many passes must fall within the tolerance before the
    /// timeout.
    /// </summary>
    /// <remarks>
    /// The readings are returned to the client as raw 4-byte readings converted to <see cref="int"/>s<br/>
    /// The readings as well as the ADC itself should be calibrated prior to usage<br/>
    /// The frequency timer is <b>calibrated to near zero</b> in <paramref name="inductancePassCount"/> 
    /// number of readings within <paramref name="inductanceTolerance"/> window <br/>
    /// The process of reading and signaling that data is ready <b>cannot be interrupted</b>.<br/>
    /// The data collection process <b>can be interrupted</b>, throwing a <see cref="TaskCanceledException"/>
    /// </remarks>
    /// <param name="inductancePassCount">
    /// Number of readings to stabilize the frequency generator's inductor with
    /// </param>
    /// <param name="inductanceTolerance">
    /// Percentage of mean reading that must occur in order for the <br/>
    /// <paramref name="inductancePassCount"/> of readings to pass
    /// </param>
    /// <param name="inductanceTimeout">
    /// Amount of time in which to repetitively read ADC until <br/>
    /// <paramref name="inductancePassCount"/> of readings within <paramref name="inductanceTolerance"/>
    /// have not elapsed
    /// </param>
    /// <returns>
    /// An array of <c>Ints</c>, where 
    /// <c>retVal[thisPass][thisReading]</c> = result of the ADC
    /// </returns>
    int[][] GetAdcReadings(int numberOfReadings, int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout);
    /// <summary>
    /// Pulls back <paramref name="numberOfReadings"/> reading from the ADC channel on the Quarovel
    /// </summary>
    /// <remarks>
    /// The readings are returned to the client as raw 4-byte readings converted to <see cref="int"/>s<br/>
    /// The readings as well as the ADC itself should be calibrated prior to usage<br/>
    /// The frequency timer is <b>calibrated to near zero</b> in <paramref name="inductancePassCount"/> 
    /// number of readings within <paramref name="inductanceTolerance"/> window <br/>
    /// The process of reading and signaling that data is ready <b>cannot be interrupted</b>.<br/>
    /// The data collection process <b>can be interrupted</b>, throwing a <see cref="TaskCanceledException"/>
    /// </remarks>
    /// <param name="inductancePassCount">
    /// Number of readings to stabilize the frequency generator's inductor with
    /// </param>
    /// <param name="inductanceTolerance">
    /// Percentage of mean reading that must occur in order for the <br/>
    /// <paramref name="inductancePassCount"/> of readings to pass
    /// </param>
    /// <param name="inductanceTimeout">
    /// Amount of time in which to repetitively read ADC until <br/>
    /// <paramref name="inductancePassCount"/> of readings within <paramref name="inductanceTolerance"/>
    /// have not elapsed
    /// </param>
    /// <returns>
    /// An array of <c>Ints</c>, where 
    /// <c>retVal[thisPass][thisReading]</c> = result of the ADC
    /// </returns>
    int[][] GetAdcReadings(int numberOfReadings, int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout, System.Threading.CancellationToken token);
    /// <summary>
    /// readingsPerPoll readings are passed to callback each round, with delay between rounds, until
    /// ct is cancelled.
    /// </summary>
    System.Threading.Tasks.Task PollAdcReadings(int readingsPerPoll, int delay, DataReady callback, int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout, System.Threading.CancellationToken ct);

    double GetTemperatureReading();
    bool InstallTempProbeFirmwareIfNeeded();
    void UserConfigRegisters(ADCWriteContents osrSet, ADCWriteContents gcDelay);
}
