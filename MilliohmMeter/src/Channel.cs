/*
 * Wraps a motor phase so that its name is the phase's string form.
 */
using MilliohmTester;

namespace MilliohmMeter;

public class Channel
{
    public MotorPhase Phase { get; init; }
    
    public string Name => Phase.ToString();
}
