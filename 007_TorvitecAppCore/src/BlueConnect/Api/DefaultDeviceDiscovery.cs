using System;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Connectivity;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Timers;
using Torvitec.Core;
using MvvmCross.IoC;

namespace Torvitec.App.Core.BlueConnect.Api;

/// <summary>
/// The default implementation for device discovery with no further restrictions.
/// Creation of instances is discouraged by the compiler because internal types are used in the constructor. You
/// are supposed to let the IoC provider construct objects for you.
/// </summary>
public sealed class DefaultDeviceDiscovery : IDeviceDiscovery
{
    private readonly IDeviceExplorerProvider _deviceExplorerProvider;
    private readonly ContinuousScan _scanner;
    private readonly IMvxIoCProvider _iocProvider;

    public DefaultDeviceDiscovery(
        IDeviceExplorerProvider deviceExplorerProvider,
        ContinuousScan scanner,
        IMvxIoCProvider iocProvider)
    {
        Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
        Guard.NotNull(scanner, nameof(scanner));
        Guard.NotNull(iocProvider, nameof(iocProvider));
        _deviceExplorerProvider = deviceExplorerProvider;
        _scanner = scanner;
        _iocProvider = iocProvider;
    }

    /// <inheritdoc/>
    [Obsolete("Use StartDiscovery instead")]
    public IDisposable AddScanListener()
    {
        return _scanner.AddScanListener();
    }

    /// <inheritdoc/>
    public IDeviceDiscoverer StartDiscovery()
    {
        // Checked before construction so a missing registration throws
        // InvalidImplementationException with the interface name, instead of failing inside
        // IoCConstruct.
        this.EnsureClassDependencySatisfied<IDeviceProximityStateStore>();
        this.EnsureClassDependencySatisfied<IConnectivityTrackerFactory>();
        // IScheduler and IBluetoothLowEnergyAvailabilityService are not constructor parameters of
        // DefaultDeviceDiscoverer; they are checked here as required registrations all the same.
        this.EnsureClassDependencySatisfied<IScheduler>();
        this.EnsureClassDependencySatisfied<IBluetoothLowEnergyAvailabilityService>();
        // Explorer and scanner are passed by parameter name, because they come from this instance
        // rather than from the IoC provider; the rest is resolved from the IoC provider. Each call
        // returns a new discoverer with its own scan listener.
        return _iocProvider.IoCConstruct<DefaultDeviceDiscoverer>(
            new { deviceExplorer = _deviceExplorerProvider.DeviceExplorer, scanner = _scanner });
    }

    private void EnsureClassDependencySatisfied<T>()
    where T: class
    {
        if (!_iocProvider.CanResolve<T>())
        {
            throw new InvalidImplementationException($"No instance for interface {typeof(T).FullName} has been registered on the IoC provider");
        }
    }
}
