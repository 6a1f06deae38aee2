namespace MilliohmTester;

/// <summary>
/// The pair of motor terminals a measurement runs through, in the direction of the current; None is
/// the reference resistor.
/// </summary>
public enum MotorPhase
{
    None,
    PhaseUV,
    PhaseVU,
    PhaseUW,
    PhaseWU,
    PhaseVW,
    PhaseWV
}
