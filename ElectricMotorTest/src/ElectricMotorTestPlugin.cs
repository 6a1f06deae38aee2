/*
 * Base for motor test plug-ins: it finds and owns one device, builds an AsyncTestProvider around
 * it, runs tests and keeps the last result for printing. BeginDeviceConnection starts a device
 * search or makes a demo device, and OnDeviceFound stores the device and provider.
 * ExecuteStartTest starts a test under a fresh CancellationTokenSource, and a background watcher
 * releases that source when the test ends, tearing down device and provider on failure. The single
 * _cancelSource field is shared by search, test and disposal: while it is non-null, a start
 * request cancels instead of starting.
 */
using CommunityToolkit.Mvvm.Input;
using MilliohmTester;
using Quarovel;
using Quarovel.Plugins;
using NLog;
using Velbebex.Development.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace ElectricMotorTest
{
    public abstract partial class ElectricMotorTestPlugin : QuarovelPlugin, IQuarovelPlugin, IQuarovelPluginPrintable, IDisposable
    {
        #region Private Members

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set while a device search or test runs and cleared when it ends; ExecuteStartTest reads
        /// a non-null value as something still running.
        /// </summary>
        private CancellationTokenSource _cancelSource;

        private Task<TestResult> _startTestTask;

        private Task _deviceConnectingTask;

        private TestResult _lastResult;

        private IEnumerable<object> _contextButtons;
        private AsyncTestProvider _testProvider;

        private bool _isDisposed;

        private IQuarovel _device;

        #endregion

        #region Properties

        public Func<bool> CanExecutePrint
        {
            // Printability is computed each time from the current result.
            get { return IsPrintable; }
        }

        public override IEnumerable<object> ContextButtons
        {
            get { return _contextButtons; }
            protected set { _contextButtons = value; }
        }

        protected AsyncTestProvider TestProvider
        {
            get { return _testProvider; }
            private set { _testProvider = value; }
        }

        protected TestResult LastResult
        {
            get { return _lastResult; }
            private set
            {
                _lastResult = value;
                // Lets the host re-query CanExecutePrint whenever the result changes, including
                // when it is cleared as a test starts.
                NotifyCanExecutePrintChanged();
            }
        }

        protected bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        protected IQuarovel Device
        {
            get { return _device; }
            private set { _device = value; }
        }

        #endregion

        #region Public Methods

        public abstract object GetPrintDocument();

        public ConnectedDevice GetDeviceInformation()
        {
            if (Device != null)
            {
                return new ConnectedDevice(
                    Device.DeviceInformation.Name,
                    Device.DeviceInformation.SerialNumber,
                    Device.DeviceInformation.Version.ToString());
            }

            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void IQuarovelPluginPrintable.RegisterNotifyCanExecutePrintChanged(Action callback)
        {
            RegisterNotifyCanExecutePrintChanged(callback);
        }

        #endregion

        #region Protected Members

        protected ElectricMotorTestPlugin() : base()
        {

        }

        protected virtual void Dispose(bool disposing)
        {
            do
            {
                if (!IsDisposed)
                {

                    // Set first, so a second call does nothing; with disposing false only this
                    // flag changes.
                    IsDisposed = true;

                    if (!disposing)
                        break;

                    _logger.Info("Disposing ElectricMotorTest Plug-in");

                    TestProvider = null;

                    // Cancel outstanding operation first:

                    _cancelSource?.Cancel();

                    // Closed only after cancellation, and dropped, so CanExecuteTestSetup turns
                    // false.
                    Device?.Dispose();

                    Device = null;
                }
            }
            while (false);
        }

        protected virtual void BeginDeviceConnection(bool reconnecting = false)
        {
            BeginDeviceConnection(reconnecting, false);
        }

        protected virtual void BeginDeviceConnection(bool reconnecting, bool demoMode)
        {
            do
            {
                // Outside runtime, such as in a designer, no device is opened.
                if (LicenseManager.UsageMode != LicenseUsageMode.Runtime)
                    break;

                // Any earlier device is closed before a new one is sought, so the plug-in holds at
                // most one.
                if (Device != null)
                    Device.Dispose();

                Device = null;

                _cancelSource = new CancellationTokenSource();

                if (demoMode)
                {
                    var message = new LogEventInfo(LogLevel.Info, null, "Creating demo device.");

                    message.Properties["category"] = "Device";

                    _logger.Log(message);

                    var demoDevice = new QuarovelDemoDevice();

                    // Handed over open, as the device search hands over the devices it finds.
                    demoDevice.Open();

                    // Called synchronously, so in demo mode device and provider are ready when
                    // this method returns.
                    OnDeviceFound(demoDevice);
                    break;
                }

                // The token only stops the search from starting if cancelled first;
                // FindDeviceAsync also passes it on.
                _deviceConnectingTask = Task.Run(FindDeviceAsync, _cancelSource.Token);
            }
            while (false);

        }

        protected virtual void OnDeviceFound(IQuarovel device)
        {
            do
            {
                // A device that arrives after disposal has no owner, so it is closed here.
                if (IsDisposed)
                {
                    _logger.Info("Device Found Callback after Disposal - Disposing device");

                    if (device != null)
                        device.Dispose();

                    break;
                }

                Device = device;

                // Configure Test Provider
                TestProvider = new AsyncTestProvider
                {
                    Device = Device,
                    MeasureTemperature = Properties.Settings.Default.MeasureTemperature,
                    PerformPreTestChecks = Properties.Settings.Default.EnablePreCheck
                };

                TestProvider.TestCompleted += TestProvider_TestCompleted;

                // Clearing the source ends the search phase and lets ExecuteStartTest start a test
                // instead of cancelling.
                if (_cancelSource != null)
                    _cancelSource.Dispose();

                _cancelSource = null;
            }
            while (false);
        }

        protected virtual bool CanExecuteTestSetup()
        {
            // Setup needs a device that is neither busy (a test running) nor faulted (no longer open).
            return Device != null ? TestProvider?.IsRunning != true && Device.State == DRALAVEX.DeviceModel.DeviceStates.Open : false;
        }

        /// <summary>
        /// The toolkit generates a command from this method whose can-execute calls
        /// CanExecuteTestSetup, which needs the class to be partial.
        /// </summary>
        [RelayCommand(CanExecute = "CanExecuteTestSetup")]
        protected virtual void TestSetup() { }

        protected virtual bool CanExecuteStartTest()
        {
            // Keeps the start command disabled unless a derived class overrides this.
            return false;
        }

        [RelayCommand(CanExecute= "CanExecuteStartTest")]
        protected virtual void ExecuteStartTest()
        {
            if (TestProvider is null)
                throw new InvalidOperationException("Plug-in is not in a state to begin testing.");

            // Requested before the running check, so it is fetched even on a call that only
            // cancels.
            var conductor = TestProvider.GetConductor(DeviceMode.CurrentTest);

            do
            {
                // Make sure cancel source is null

                if (_cancelSource != null)
                {
                    // Cancels the running search or test and returns; a new test can start only
                    // once the source has been cleared.
                    _cancelSource.Cancel();
                    break;
                }

                // Cleared first so nothing stale can be printed during the run.
                LastResult = null;

                _cancelSource = new CancellationTokenSource();

                TestProvider.Conductor = conductor;

                _startTestTask = TestProvider.StartAsync(_cancelSource.Token);

                // Watches the task off the calling thread so the command returns at once.
                Task.Run(AwaitStartTestCompletion);
            }
            while (false);

        }

        private void TestProvider_TestCompleted(object sender, TestCompleteEventArgs e)
        {
            // Goes through the setter, so the print command is re-evaluated.
            LastResult = e.Result;
        }

        #endregion

        #region Private Methods

        private bool IsPrintable()
        {
            // With no result there is nothing to print, and a print document may not be made.
            return LastResult != null && GetPrintDocument() != null;
        }

        private Task FindDeviceAsync()
        {
            // Hands OnDeviceFound to the search as its callback, along with the token made in
            // BeginDeviceConnection.
            return MT03A.FindDevices(OnDeviceFound, _cancelSource.Token);
        }

        private void AwaitStartTestCompletion()
        {
            try
            {
                // Wait wraps a fault or cancellation in an AggregateException.
                _startTestTask.Wait();
            }
            catch (AggregateException ex)
            {
                // Only a TaskCanceledException counts as cancellation; any other inner exception,
                // including other OperationCanceledException types, is handled as a failure.
                bool isValidCancelException = ex.InnerException != null && ex.InnerException.GetType().Equals(typeof(TaskCanceledException));

                if (!isValidCancelException)
                {
                    // Take any exceptions on the chin.

                    // Make sure the device is destroyed
                    if (Device != null)
                        Device.Dispose();

                    if (TestProvider != null)
                        TestProvider.TestCompleted -= TestProvider_TestCompleted;

                    // With both cleared, setup is disabled and ExecuteStartTest throws until a new
                    // device is found.
                    TestProvider = null;

                    Device = null;
                }
            }
            finally
            {
                // Runs after success, cancellation and failure alike, so the next ExecuteStartTest
                // can start a test.
                if (_cancelSource != null)
                    _cancelSource.Dispose();

                _cancelSource = null;
            }
        }
        #endregion
    }
}
