/*
 * Carries the result of a finished test to TestCompleted handlers.
 */
using System;

namespace ElectricMotorTest
{
    public class TestCompleteEventArgs: EventArgs
    {
        public TestResult Result { get; init; }

        public TestCompleteEventArgs()
        {
        }
    }
}
