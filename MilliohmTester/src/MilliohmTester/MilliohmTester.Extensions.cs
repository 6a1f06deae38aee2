/*
 * Translates between motor phase pairs, relay channel settings, localized phase names and small
 * integer indexes, treating U, V and W as channels A, B and C.
 */
using Velbebex.Development.Devices;
using Velbebex.Development.Devices.SourceMeter;
using MilliohmTester.Properties;

namespace MilliohmTester;

public static class MotorPhaseExtensions
{
    /// <summary>
    /// Direction is ignored: UV and VU both give 1, UW and WU 2, VW and WV 3; None and any other
    /// value give 0.
    /// </summary>
    public static int DividendIndex(this MotorPhase phase)
    {
        return phase switch
        {
            MotorPhase.PhaseUV or MotorPhase.PhaseVU => 1,
            MotorPhase.PhaseUW or MotorPhase.PhaseWU => 2,
            MotorPhase.PhaseVW or MotorPhase.PhaseWV => 3,
            _ => 0
        };
    }

    /// <summary>
    /// Each of the six phases has its own resource string; any other value falls back to
    /// unlocalized text.
    /// </summary>
    public static string GetPhaseName(this MotorPhase phase)
    {
        return phase switch
        {
            MotorPhase.PhaseUV => Resources.PhaseNameUV,
            MotorPhase.PhaseUW => Resources.PhaseNameUW,
            MotorPhase.PhaseVU => Resources.PhaseNameVU,
            MotorPhase.PhaseVW => Resources.PhaseNameVW,
            MotorPhase.PhaseWU => Resources.PhaseNameWU,
            MotorPhase.PhaseWV => Resources.PhaseNameWV,
            _ => "Unknown Phase",
        };
    }

    public static RelaySetting AsRelaySetting(this MotorPhase phase)
    {
        // Order is kept: PhaseWU selects CH_CA, the reverse of PhaseUW's CH_AC.
        return phase switch
        {
            MotorPhase.PhaseUV => RelaySetting.CH_AB,
            MotorPhase.PhaseVU => RelaySetting.CH_BA,
            MotorPhase.PhaseUW => RelaySetting.CH_AC,
            MotorPhase.PhaseWU => RelaySetting.CH_CA,
            MotorPhase.PhaseVW => RelaySetting.CH_BC,
            MotorPhase.PhaseWV => RelaySetting.CH_CB,
            MotorPhase.None => RelaySetting.ReferenceResistor,// None corresponds to the reference resistor
            _ => RelaySetting.ReferenceResistor,// this should never happen
        };
    }

    /// <summary>
    /// Returns the same number as DividendIndex for every phase.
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
    public static MotorPhase AsMotorPhase(this RelaySetting setting)
    {
        // Inverse of AsRelaySetting for the six channel pairs; ReferenceResistor and any other
        // setting give None, so None round-trips through ReferenceResistor.
        return setting switch
        {
            RelaySetting.CH_AB => MotorPhase.PhaseUV,
            RelaySetting.CH_BA => MotorPhase.PhaseVU,
            RelaySetting.CH_AC => MotorPhase.PhaseUW,
            RelaySetting.CH_CA => MotorPhase.PhaseWU,
            RelaySetting.CH_BC => MotorPhase.PhaseVW,
            RelaySetting.CH_CB => MotorPhase.PhaseWV,
            _ => MotorPhase.None
        };
    }
}
