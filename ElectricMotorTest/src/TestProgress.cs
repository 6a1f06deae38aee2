/*
 * Holds an immutable snapshot of test progress sent through IProgress. One constructor describes a
 * finished step and names the next one, and the other describes an error that ends the run.
 */
using MilliohmTester;
using System;
using ElectricMotorTest.ViewModel;
using static ElectricMotorTest.TestProvider;

namespace ElectricMotorTest
{
    public partial class TestProgress
    {
        /// <summary>
        /// The provider passes a fraction from 0 to 1 as percentageComplete, such as 3/7. With this
        /// constructor Error stays false and ErrorMessage stays null.
        /// </summary>
        public TestProgress(double percentageComplete, TestType testCompleted, double? value, double? referenceValue, TestType nextTest)
        {
            PercentageComplete = percentageComplete;
            TestCompleted = testCompleted;
            Value = value;
            ReferenceValue = referenceValue;
            NextTest = nextTest;
        }

        /// <summary>
        /// Marks the run as complete at 1.0, with zeroed values and no next test.
        /// </summary>
        public TestProgress(string errorMessage, ErrorChannel error)
        {
            PercentageComplete = 1.0;
            TestCompleted = TestType.None;
            Value = 0.0;
            ReferenceValue = 0.0;
            NextTest = TestType.None;
            Error = true;
            ErrorMessage = errorMessage;
            ErrorChannels = error;
        }
        public double PercentageComplete { get; }
        public TestType TestCompleted { get; }
        public double? Value { get; }
        public double? ReferenceValue { get; }
        public TestType NextTest { get; }
        public bool Error { get; }
        public String ErrorMessage { get; }
        public ErrorChannel ErrorChannels { get; }
    }
}
