/*
 * Carries a progress reporter for TestProgress updates when a test starts.
 */
using System;

namespace ElectricMotorTest
{
    public class TestStartingEventArgs : EventArgs
    {
        public IProgress<TestProgress> Progress { get; init; }

        public TestStartingEventArgs()
        {
        }
    }
}
