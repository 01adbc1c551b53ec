/*
 * Drives scanning from two reference counts, scan listeners and held command locks, both changed
 * under one monitor: the explorer scans on a timer while there is a listener and no command. Each
 * add returns a disposable that undoes it once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.Core;
using Torvitec.Core.Threading;

namespace Torvitec.App.Core.BlueConnect.Api
{
    /// <summary>
    /// Keeps the explorer scanning while at least one listener is registered, starting a new scan
    /// every <see cref="ScanTimeout"/>. Commands to a device take the command lock, which pauses
    /// scanning until the command is done and lets only one command run at a time.
    /// </summary>
    public class ContinuousScan : ICommunicationLock
    {
        /// <summary>
        /// Period of the scan timer; each tick calls StartScanning again.
        /// </summary>
        public static readonly TimeSpan ScanTimeout = TimeSpan.FromSeconds(10);

        private readonly IDeviceExplorerProvider _deviceExplorerProvider;
        private readonly AsyncLock _commandLock = new AsyncLock();
        private readonly object _sync = new object();
        private int _listeners;
        private int _commands;
        private Timer _scanTimer;

        public ContinuousScan(IDeviceExplorerProvider deviceExplorerProvider)
        {
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            _deviceExplorerProvider = deviceExplorerProvider;
        }

        public IDisposable AddScanListener()
        {
            Change(ref _listeners, +1);
            return new Releaser(() => Change(ref _listeners, -1));
        }

        public async Task<IDisposable> LockForCommand()
        {
            var commandLock = await _commandLock.LockAsync().ConfigureAwait(false);
            // The count rises only after the async lock is held, so a caller still waiting for it
            // does not yet stop scanning.
            Change(ref _commands, +1);
            return new Releaser(() =>
            {
                Change(ref _commands, -1);
                commandLock.Dispose();
            });
        }

        private void Change(ref int counter, int delta)
        {
            lock (_sync)
            {
                counter += delta;
                // Example: with one listener, taking a command gives counts 1 and 1 and false, so
                // the timer goes and scanning stops; releasing the command gives 1 and 0, and a
                // new timer starts.
                var shouldScan = _listeners > 0 && _commands == 0;
                if (shouldScan && _scanTimer == null)
                {
                    // A due time of zero starts the first scan at once rather than after ten
                    // seconds.
                    _scanTimer = new Timer(_ => _deviceExplorerProvider.DeviceExplorer.StartScanning(), null, TimeSpan.Zero, ScanTimeout);
                }
                else if (!shouldScan && _scanTimer != null)
                {
                    _scanTimer.Dispose();
                    _scanTimer = null;
                    _deviceExplorerProvider.DeviceExplorer.StopScanning();
                }
            }
        }

        private sealed class Releaser : IDisposable
        {
            private Action _release;

            public Releaser(Action release)
            {
                _release = release;
            }

            public void Dispose()
            {
                // Exchange hands the action to only one caller, so disposing twice does not change
                // a count twice.
                Interlocked.Exchange(ref _release, null)?.Invoke();
            }
        }
    }
}
