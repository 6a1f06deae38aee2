/*
 * Base plugin that connects to a device, captures data per motor phase and offers a printable
 * document. BeginDeviceConnection disposes any current device, then either reports a demo device
 * at once or starts a background search. The search's callback, OnDeviceFound, stores the device,
 * builds a data collector around it and releases the search's cancellation source. StartCapture
 * and StopCapture drive that collector. Changing CurrentPhase during a capture switches the
 * collector's channel on a pool thread under a lock. Dispose cancels and waits for any search
 * before releasing the device, and a device reported after disposal is disposed straight away.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Quarovel;
using Quarovel.Plugins;
using MilliohmTester;
using NLog;
using Velbebex.Development.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using DRALAVEX.DeviceModel;

namespace MilliohmMeter {
    public abstract class MilliohmMeterPlugin : QuarovelPlugin, IQuarovelPlugin, IQuarovelPluginPrintable, IDisposable {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each CurrentPhase change starts its own pool task, so several syncs can run at once;
        /// this lock makes them run one at a time.
        /// </summary>
        private readonly object _lockObject = new();

        /// <summary>
        /// Dispose spins on this task so the token source and device are not released while the
        /// search may still report a device.
        /// </summary>
        private Task _deviceSearchTask;
        /// <summary>
        /// Created by BeginDeviceConnection; OnDeviceFound disposes it and sets it to null once a
        /// device is reported.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        private MotorPhase _Phase;
        private IEnumerable<object> _ContextButtons;
        private IQuarovel _Device;
        private QuarovelUnidirectionalDataCollector _DataCollector;
        private bool _IsDisposed;

        public override IEnumerable<object> ContextButtons {
            get { return _ContextButtons; }
            protected set { _ContextButtons = value; }
        }

        protected IQuarovel Device {
            get { return _Device; }
            private set { _Device = value; }
        }

        protected QuarovelUnidirectionalDataCollector DataCollector {
            get { return _DataCollector; }
            private set { _DataCollector = value; }
        }

        protected bool IsDisposed {
            get { return _IsDisposed; }
            private set { _IsDisposed = value; }
        }

        protected MotorPhase CurrentPhase {
            get {
                return _Phase;
            }
            set {
                // Assigning the phase already set starts no sync task.
                if (_Phase == value) {
                    return;
                }

                _Phase = value;

                // The setter returns before the channel has been switched.
                _ = Task.Run(
                    _unsafePerformCurrentPhaseChangedWork);
            }
        }

        public abstract object GetPrintDocument();
        /// <summary>
        /// The chart, and so something to print, is there only while a device is connected.
        /// </summary>
        public Func<bool> CanExecutePrint => () => Device != null;
        void IQuarovelPluginPrintable.RegisterNotifyCanExecutePrintChanged(Action action) { RegisterNotifyCanExecutePrintChanged(action); }

        private void _unsafePerformCurrentPhaseChangedWork() {
            _lockedKeepCapturePhasesInSync();
        }

        /// <summary>
        /// Returns null while no device is connected, for example before a search reports one or
        /// after Dispose.
        /// </summary>
        public ConnectedDevice GetDeviceInformation() {
            if (Device is IQuarovel quarovelDevice) {
                return new ConnectedDevice(
                    quarovelDevice.DeviceInformation.Name,
                    quarovelDevice.DeviceInformation.SerialNumber,
                    quarovelDevice.DeviceInformation.Version.ToString());
            }
            return null;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Setting the flag first makes repeated calls return here, and lets OnDeviceFound see
            // the disposal and drop a late device.
            if (IsDisposed == true) {
                return;
            }

            IsDisposed = true;

            if (disposing == true) {

                if (DataCollector is QuarovelUnidirectionalDataCollector collector) {
                    DataCollector.Dispose();
                }

                if (_cancelTokenSource is CancellationTokenSource source) {
                    source.Cancel();
                }

                // The token source is disposed only after the search has ended, so FindDevices
                // does not keep using it; this wait has no timeout.
                SpinWait.SpinUntil(() => _deviceSearchTask == null
                    || _deviceSearchTask.IsCompleted
                    || _deviceSearchTask.IsCanceled
                    || _deviceSearchTask.IsFaulted);

                if (_cancelTokenSource is CancellationTokenSource cst) {
                    cst.Dispose();
                }

                if (Device is IQuarovel device) {
                    device.Dispose();
                }

                Device = null;
            }
        }

        protected virtual void BeginDeviceConnection(bool reconnecting = false) {
            BeginDeviceConnection(reconnecting, false);
        }

        protected virtual void BeginDeviceConnection(bool reconnecting, bool demoMode) {
            // At design time no device is disposed and no search is started.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) {
                return;
            }

            if (Device != null) {
                Device.Dispose();
            }

            Device = null;
            // Device is now null, so listeners re-query CanExecutePrint, which returns false until
            // a device is found.
            NotifyCanExecutePrintChanged();

            _cancelTokenSource = new CancellationTokenSource();

            if (demoMode == true) {
                LogEventInfo logEvent = LogEventInfo.Create(LogLevel.Info, null, "Creating demo device.");
                logEvent.Properties["category"] = "Device";
                logger.Log(logEvent);

                // A demo device is reported at once on the calling thread, so no search task is
                // started and _deviceSearchTask keeps any earlier value.
                OnDeviceFound(new QuarovelDemoDevice());
                return;
            }

            // FindDevices runs on the thread pool and calls OnDeviceFound with each device it
            // reports.
            _deviceSearchTask = Task.Run(FindDeviceAsync, _cancelTokenSource.Token);
        }

        private Task FindDeviceAsync() {
            return MT03A.FindDevices(OnDeviceFound, _cancelTokenSource.Token);
        }

        protected virtual void OnDeviceFound(IQuarovel device) {
            ArgumentNullException.ThrowIfNull(device);

            if (IsDisposed) {
                logger.Debug("Device Found Callback after Disposal - Disposing device");

                if (device != null) {
                    device.Dispose();
                }

                return;
            }

            Device = device;

            // Each reported device gets a new collector bound to it through the collector's Device
            // property.
            DataCollector = new() { Device = Device };

            // A reported device ends the search, so its token source is released and cleared.
            if (_cancelTokenSource is CancellationTokenSource cst) {
                cst.Dispose();
            }

            _cancelTokenSource = null;
        }

        protected void StopCapture() {
            if (DataCollector == null || (DataCollector.IsCapturing == false)) {
                throw
                    new InvalidOperationException("Device is not capturing.");
            }

            DataCollector.StopCapture();
        }

        protected bool StartCapture(MotorPhase phase) {
            if (DataCollector == null || (DataCollector.IsCapturing == true)) {
                throw new InvalidOperationException("Device is already capturing.");
            }

            // On DeviceDisconnectedException the device is disposed and false is returned; other
            // exceptions reach the caller.
            try {
                DataCollector.StartCapture(phase);
                return true;
            }
            catch (DeviceDisconnectedException) {
                if (Device != null) {
                    Device.Dispose();
                }
            }

            return false;
        }

        private void _lockedKeepCapturePhasesInSync() {
            lock (_lockObject) {
                // Nothing changes without a collector, without a running capture, or when the
                // collector already uses the current phase; switching phases during a capture
                // calls SetChannel once.
                if (DataCollector == null
                    || DataCollector.IsCapturing == false
                    || DataCollector.Phase == CurrentPhase) {
                    return;
                }

                DataCollector.SetChannel(CurrentPhase);
            }
        }
    }
}
