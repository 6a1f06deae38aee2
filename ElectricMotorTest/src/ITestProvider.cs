using System;

namespace ElectricMotorTest
{
    /// <summary>
    /// What a view model follows of a test run.
    /// </summary>
    public interface ITestProvider
    {
        event EventHandler<TestStartingEventArgs> TestStarting;
        event EventHandler<TestCompleteEventArgs> TestCompleted;
    }
}
