using Velbebex.Development.Devices;
using Velbebex.Development.Devices.SourceMeter;
using MilliohmTester.Properties;

namespace MilliohmTester;

public static class MotorPhaseExtensions
{
    /// <summary>
    /// Both directions of a phase pair share an index, 1 to 3; None and unknown values give 0.
    /// </summary>
    public static int DividendIndex(this MotorPhase setting)
    {
        return setting switch
        {
            MotorPhase.PhaseUV or MotorPhase.PhaseVU => 1,
            MotorPhase.PhaseUW or MotorPhase.PhaseWU => 2,
            MotorPhase.PhaseVW or MotorPhase.PhaseWV => 3,
            _ => 0
        };
    }

    public static string GetPhaseName(this MotorPhase channel)
    {
        return channel switch
        {
            MotorPhase.PhaseUV => Resources.EvaluatingPhaseUV,
            MotorPhase.PhaseUW => Resources.EvaluatingPhaseUW,
            MotorPhase.PhaseVU => Resources.EvaluatingPhaseVU,
            MotorPhase.PhaseVW => Resources.EvaluatingPhaseVW,
            MotorPhase.PhaseWU => Resources.EvaluatingPhaseWU,
            MotorPhase.PhaseWV => Resources.EvaluatingPhaseWV,
            _ => "Unknown Phase",
        };
    }

    /// <summary>
    /// Each direction maps to its own relay setting, unlike the index methods that merge a pair.
    /// </summary>
    public static RelaySetting AsRelaySetting(this MotorPhase phase)
    {
        return phase switch
        {
            MotorPhase.PhaseUV => RelaySetting.PhaseUV,
            MotorPhase.PhaseVU => RelaySetting.PhaseVU,
            MotorPhase.PhaseUW => RelaySetting.PhaseUW,
            MotorPhase.PhaseWU => RelaySetting.PhaseWU,
            MotorPhase.PhaseVW => RelaySetting.PhaseVW,
            MotorPhase.PhaseWV => RelaySetting.PhaseWV,
            MotorPhase.None => RelaySetting.ReferenceResistor,// None corresponds to the reference resistor
            _ => RelaySetting.ReferenceResistor,// this should never happen
        };
    }

    /// <summary>
    /// Same pair-to-index mapping as DividendIndex, so a change here must be matched there to keep
    /// ADC channels aligned.
    /// </summary>
    public static int PhaseAdcIndex(this MotorPhase phase)
    {
        return phase switch
        {
            MotorPhase.PhaseUV or MotorPhase.PhaseVU => 1,
            MotorPhase.PhaseUW or MotorPhase.PhaseWU => 2,
            MotorPhase.PhaseVW or MotorPhase.PhaseWV => 3,
            _ => 0
        };
    }
}

public static class RelaySettingsExtensions
{
    /// <summary>
    /// The reference resistor and any other setting become None, which is the inverse of how
    /// AsRelaySetting maps None.
    /// </summary>
    public static MotorPhase AsMotorPhase(this RelaySetting setting)
    {
        return setting switch
        {
            RelaySetting.PhaseUV => MotorPhase.PhaseUV,
            RelaySetting.PhaseVU => MotorPhase.PhaseVU,
            RelaySetting.PhaseUW => MotorPhase.PhaseUW,
            RelaySetting.PhaseWU => MotorPhase.PhaseWU,
            RelaySetting.PhaseVW => MotorPhase.PhaseVW,
            RelaySetting.PhaseWV => MotorPhase.PhaseWV,
            _ => MotorPhase.None
        };
    }
}
