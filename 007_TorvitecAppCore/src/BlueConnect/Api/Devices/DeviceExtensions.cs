/*
 * Extension methods on the Bluetooth library's IDevice turn its success/error callback operations
 * into awaitable Tasks and expose parts of its BluetoothService state as plain calls. Most async
 * members pass a library method to TaskFromCallbackPatternFactory along with a lambda that
 * completes the task from the success callback's value, and CallWithStandardError handles the
 * failure side. Disconnect works differently: it completes when the device raises
 * OnDeviceDisconnected, not from a success callback. Initial start-up and service maintenance are
 * split into separate start, continue and finish calls, each wrapping one library step. WrapAsync
 * builds an AsyncDevice through the MvvmCross container.
 */
#region Usings

using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.IoC;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.Bluetooth;
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UTIL.StateReportHandling;
using IDevice = SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice;

#endregion

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
    public static class DeviceExtensions
    {
        #region Independent Extension Methods

        /// <summary>
        /// Acts as a precondition check: it returns silently when the service's GrantedActions
        /// contains the action, and otherwise throws MissingDeviceActionException carrying the
        /// device id and the action.
        /// </summary>
        public static void EnsureGrantedAction(this IDevice device, DeviceAction action)
        {
            if (!device.BluetoothService.GrantedActions.Contains(action))
            {
                throw new MissingDeviceActionException(device.DeviceId, action);
            }
        }

        /// <summary>
        /// Works on a null receiver because extension methods are static calls. A device object
        /// whose DeviceId is Guid.Empty counts as empty just like a null reference.
        /// </summary>
        public static bool IsEmpty(this IDevice device)
        {
            return device == null || device.DeviceId == Guid.Empty;
        }

        /// <summary>
        /// The serial-number test uses null-conditional access, so a missing ServiceState or Data
        /// skips it and falls through to the product switch instead of throwing.
        /// </summary>
        public static DeviceKind GetKindOfDevice(this IDevice device)
        {
            // The library reports a SilentDrive 2 under the RollMatic 2 product; its product id
            // tells it apart.
            if (device.BluetoothService.ServiceState?.Data?.SerialNumber is { ProductClass: DeviceClassConstants.NORM_CLASS, ProductID: DeviceClassConstants.SILENTDRIVE_2 })
                return DeviceKind.SilentDrive2;

            switch (device.BluetoothService.Product)
            {
                // Any product not listed below, and WELTARIO_BLE itself, maps to HETSBT, so a new
                // library product value silently becomes HETSBT.
                default:
                case Product.WELTARIO_BLE:
                    return DeviceKind.HETSBT;
                case Product.SUPRAMATIC_4:
                    return DeviceKind.SupraMatic4;
                // Both SupraMatic 4 product variants collapse into the single SupraMatic4 kind.
                case Product.SUPRAMATIC_4_2:
                    return DeviceKind.SupraMatic4;
                case Product.ROLLMATIC_2:
                    return DeviceKind.RollMatic2;
                case Product.ST_545:
                    return DeviceKind.ST545;
                case Product.ST_560:
                    return DeviceKind.ST560;
            }
        }

        public static Task ConnectAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The success callback gets the device, the connect parameter and the completion
            // source, and only the device becomes the result. That result is hidden behind the
            // non-generic Task return type. An ErrorReport is wrapped in ErrorException.
            return TaskFromCallbackPatternFactory.Call<IDevice, DeviceConnectedParameter, ErrorReport, IDevice>(
                device.Connect,
                (a, b, c) => c.TrySetResult(a),
                (e, c) => c.TrySetException(new ErrorException(e)));
        }

        public static Task DisconnectAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The captured completion variable is shared by the event handler and the error
            // callback, so whichever one runs first settles the task.
            var completion = new Torvitec.Core.Threading.Tasks.TaskCompletionSource();
            var task = completion.Task;

            EventHandler handler = (s, e) =>
            {
                completion?.TrySetResult();
                // Nulling the variable turns every later signal into a no-op. For example, a
                // disconnect event followed by a late error still leaves the task completed
                // successfully.
                completion = null;
            };
            device.OnDeviceDisconnected += handler;
            device.Disconnect(error =>
            {
                // The failure is applied through ExecuteDelayed rather than immediately. If the
                // disconnect event fires before the delayed action runs, completion is already
                // null and the error is dropped. InterceptFailures handles faults of the delayed
                // task itself.
                DeviceOperation.ExecuteDelayed(() =>
                {
                    completion?.TrySetException(new ErrorException(error));
                    completion = null;
                }).InterceptFailures();
            });

            // Unsubscribes the handler once the task finishes by either path.
            // TaskScheduler.Default keeps this continuation off any caller-specific scheduler.
            task.ContinueWith(_ => device.OnDeviceDisconnected -= handler, TaskScheduler.Default);

            return task;
        }

        [Obsolete("Use LoadPropertiesAsync(IReadOnlyCollection<byte> menuIndexes = null) instead")]
        public static Task<SortedDictionary<byte, SortedSet<short>>> LoadPropertiesAsync(this IDevice device,
            List<byte> menuIndexes)
        {
            // Unlike the newer overload, this one rejects a null list, so callers cannot use it to
            // ask for all properties.
            Guard.NotNull(device, nameof(device));
            Guard.NotNull(menuIndexes, nameof(menuIndexes));

            return device.LoadPropertiesAsync((IReadOnlyCollection<byte>)menuIndexes);
        }

        /// <summary>
        /// A null menuIndexes gives a null filter, which is passed straight to RefreshProperties.
        /// Otherwise the indexes are copied into a new List. The result maps each menu index byte
        /// to the sorted set of short values read for it.
        /// </summary>
        public static Task<SortedDictionary<byte, SortedSet<short>>> LoadPropertiesAsync(this IDevice device, IReadOnlyCollection<byte> menuIndexes = null)
        {
            Guard.NotNull(device, nameof(device));

            List<byte> filter = null;
            if (menuIndexes != null)
            {
                filter = menuIndexes.ToList();
            }

            return TaskFromCallbackPatternFactory<IBluetoothService>
                .CallWithStandardError<SortedDictionary<byte, SortedSet<short>>>(
                    (s, e) => device.BluetoothService.RefreshProperties(s, e, filter),
                (_, props, c) => c.TrySetResult(props));
        }

        public static async Task<IReadOnlyList<IServiceData>> GetServiceDataAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The library hands back a List. Awaiting it lets it be returned as IReadOnlyList, and
            // ConfigureAwait(false) avoids resuming on the caller's context.
            return await TaskFromCallbackPatternFactory<IBluetoothService>
                .CallWithStandardError<List<IServiceData>>(device.BluetoothService.GetServiceData,
                    (_, data, c) => c.TrySetResult(data)).ConfigureAwait(false);
        }

        public static async Task<DeviceLog> ReadDeviceLog(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // Same callback-to-task pattern; the DeviceLog object from the success callback is
            // returned unchanged.
            return await TaskFromCallbackPatternFactory<IBluetoothService>
                .CallWithStandardError<DeviceLog>(device.BluetoothService.GetDeviceLogList,
                    (_, data, c) => c.TrySetResult(data)).ConfigureAwait(false);
        }

        public static async Task<IReadOnlyList<IServiceMaintenanceData>> GetServiceDoorCyclesSinceMaintenanceAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            return await TaskFromCallbackPatternFactory<IBluetoothService>
                .CallWithStandardError<List<IServiceMaintenanceData>>(device.BluetoothService.GetServiceDoorCyclesSinceMaintenance,
                    (_, data, c) => c.TrySetResult(data)).ConfigureAwait(false);
        }

        /// <summary>
        /// Internal step wrappers for the start-up and maintenance sequences. Each one completes
        /// with what its single library step reports and does not track where it sits in the
        /// sequence.
        /// </summary>
        internal static Task<DeviceProperties> StartInitialStartUpAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError<DeviceProperties>(
                device.BluetoothService.StartInitialStartUp,
                (_, properties, c) => c.TrySetResult(properties));
        }

        internal static Task<MenuValue> ContinueInitialStartUpAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The continue callback delivers the device properties, a byte menu index and a short
            // value. Only the index, cast to MenuIndex, and the value are kept in the returned
            // MenuValue.
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError<DeviceProperties, byte, short, MenuValue>(
                device.BluetoothService.ContinueInitialStartUp,
                (_, properties, index, value, c) => c.TrySetResult(new MenuValue((MenuIndex)index, value)));
        }

        internal static Task FinishInitialStartUpAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The success callback's argument is set as the result, but the non-generic Task
            // return type hides it from callers.
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError(
                device.BluetoothService.FinishInitialStartUp,
                (a, c) => c.TrySetResult(a));
        }

        internal static Task StartServiceMaintenanceAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError(
                device.BluetoothService.StartServiceMaintenance,
                (a, c) => c.TrySetResult(a));
        }

        internal static Task<MenuValue> ContinueServiceMaintenanceAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // Unlike the start-up continue step, the library callback here carries no properties,
            // only the index and value.
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError<byte, short, MenuValue>(
                device.BluetoothService.ContinueServiceMaintenance,
                (_, index, value, c) => c.TrySetResult(new MenuValue((MenuIndex)index, value)));
        }

        internal static Task FinishServiceMaintenanceAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError(
                device.BluetoothService.FinishServiceMaintenance,
                (a, c) => c.TrySetResult(a));
        }

        /// <summary>
        /// The key is forwarded unchanged and may be null; the overload below does exactly that.
        /// This call is the only one that instantiates the factory with DeviceCommand.
        /// </summary>
        public static Task SetPropertiesForDeviceAsync(
            this IDevice device,
            AuthenticationKey key,
            SortedDictionary<byte, SortedSet<short>> properties)
        {
            Guard.NotNull(device, nameof(device));

            return TaskFromCallbackPatternFactory<DeviceCommand>.CallWithStandardError(
                (s, e) => device.BluetoothService.SetPropertiesForDevice(key, properties, s, e),
                (a, c) => c.TrySetResult(a));
        }

        public static Task SetPropertiesForDeviceAsync(
            this IDevice device,
            SortedDictionary<byte, SortedSet<short>> properties)
        {
            // Delegates with a null key, leaving it to the library to decide how a property write
            // without a key is handled.
            return device.SetPropertiesForDeviceAsync(null, properties);
        }

        public static Task ExecuteChannelAsync(this IDevice device, DeviceAction channel, AuthenticationKey key)
        {
            Guard.NotNull(device, nameof(device));

            // The channel and key are captured by the lambda so the library call fits the
            // factory's success/error signature.
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError(
                (s, e) => device.BluetoothService.ExecuteChannel(channel, key, s, e),
                (a, c) => c.TrySetResult(a));
        }

        public static Task<string> GetSoftwareVersionAsync(this IDevice device, SoftwareVersion hardwareKind)
        {
            Guard.NotNull(device, nameof(device));

            // hardwareKind selects which component's version string the library reads.
            return TaskFromCallbackPatternFactory.CallWithStandardError<string, string>(
                (s, e) => device.BluetoothService.GetSoftwareVersion(hardwareKind, s, e),
                (version, c) => c.TrySetResult(version));
        }

        public static Task<DateTime> GetDeviceTimeAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // A BlueControlService has its time read from menu properties; every other service
            // type uses the direct time query.
            if (device.BluetoothService is BlueControlService)
            {
                return device.GetDeviceTimeViaMenusAsync();
            }

            return device.GetDeviceTimeDirectlyAsync();
        }

        private static async Task<DateTime> GetDeviceTimeViaMenusAsync(this IDevice device)
        {
            // Loads menus 1, 2 and 3 and then looks them up by the MenuIndex Time, Year and Date
            // keys. A missing key throws KeyNotFoundException, and an empty value set makes First
            // throw.
            var versionMenu = new byte[] { 1, 2, 3 };
            SortedDictionary<byte, SortedSet<short>> menus = await device.LoadPropertiesAsync(versionMenu).ConfigureAwait(false);

            short hourMinute = menus[(byte)MenuIndex.Time].First();
            short year = menus[(byte)MenuIndex.Year].First();
            short monthDay = menus[(byte)MenuIndex.Date].First();


            // Time and date are packed as two-digit pairs. hourMinute 1430 gives hour 14 and
            // minute 30, and monthDay 2507 gives day 25 (2507/100) and month 7 (2507%100). Seconds
            // are fixed at 0. Out-of-range parts make the DateTime constructor throw
            // ArgumentOutOfRangeException.
            return new DateTime(year, monthDay % 100, monthDay / 100, hourMinute / 100, hourMinute % 100, 0);
        }

        private static Task<DateTime> GetDeviceTimeDirectlyAsync(this IDevice device)
        {
            // The library callback also supplies a short offset, which is discarded; only the
            // reported DateTime is returned.
            return TaskFromCallbackPatternFactory.CallWithStandardError<DateTime, short, DateTime>(
                device.BluetoothService.GetDeviceTime,
                (deviceTime, offset, c) => c.TrySetResult(deviceTime));
        }

        public static Task SetDeviceTimeAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // Passes the library's SetDeviceTime straight to the factory; the value written is
            // chosen inside the library, since no time argument is supplied here.
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError(
                device.BluetoothService.SetDeviceTime,
                (a, c) => c.TrySetResult(a));
        }

        public static async Task<IReadOnlyList<IServiceErrorData>> GetServiceErrorsAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The error list is delivered the same way as the other list reads and is exposed
            // read-only.
            return await TaskFromCallbackPatternFactory<IBluetoothService>
                .CallWithStandardError<List<IServiceErrorData>>(device.BluetoothService.GetServiceErrors,
                    (_, errorData, c) => c.TrySetResult(errorData)).ConfigureAwait(false);
        }

        public static async Task<string> GetDOPNumberAsync(this IDevice device)
        {
            Guard.NotNull(device, nameof(device));

            // The lambda parameter is named errorData, but it carries the DOP number string
            // returned by GetDOPNumber.
            return await TaskFromCallbackPatternFactory<IBluetoothService>
                .CallWithStandardError<string>(device.BluetoothService.GetDOPNumber,
                    (_, errorData, c) => c.TrySetResult(errorData)).ConfigureAwait(false);
        }
        public static Task SetDOPNumberAsync(this IDevice device, string dopNumber)
        {
            Guard.NotNull(device, nameof(device));

            // dopNumber is passed through without a guard; only the device is checked for null.
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError(
                (s, e) => device.BluetoothService.SetDOPNumber(dopNumber, s, e),
                (a, c) => c.TrySetResult(a));
        }
        /// <summary>
        /// Synchronous pass-throughs that read the service's current state. Unlike the async
        /// wrappers, they have no Guard call, so a null device or state throws
        /// NullReferenceException.
        /// </summary>
        public static bool RequestsTime(this IDevice device)
        {
            return device.BluetoothService.ServiceState.RequestsTime;
        }

        public static IReadOnlyList<DeviceAction> GrantedChannels(this IDevice device)
        {
            return device.BluetoothService.GrantedChannels;
        }

        public static IReadOnlyList<DeviceAction> GrantedActions(this IDevice device)
        {
            return device.BluetoothService.GrantedActions;
        }

        public static EngineType Engine(this IDevice device)
        {
            return device.BluetoothService.Engine;
        }

        /// <summary>
        /// No null guard on device here or in the two methods below; the history list is returned
        /// exactly as the callback supplies it.
        /// </summary>
        public static Task<IReadOnlyList<SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.IServicePropertyHistory>> GetMenuHistoryAsync(this IDevice device)
        {
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError<IReadOnlyList<SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.IServicePropertyHistory>>(
                device.BluetoothService.GetMenuHistory,
                (_, history, c) => c.TrySetResult(history));
        }

        public static Task<IReadOnlyList<IDailyRides>> GetDailyRidesAsync(this IDevice device)
        {
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError<IReadOnlyList<IDailyRides>>(
                device.BluetoothService.GetDailyRides,
                (_, dailyRides, c) => c.TrySetResult(dailyRides));
        }
        /// <summary>
        /// Uses the same library call as GetServiceDoorCyclesSinceMaintenanceAsync. It returns the
        /// task directly, typed as IReadOnlyList, without awaiting.
        /// </summary>
        public static Task<IReadOnlyList<IServiceMaintenanceData>> GetLatestMaintenanceTimesAsync(this IDevice device)
        {
            return TaskFromCallbackPatternFactory<IBluetoothService>.CallWithStandardError<IReadOnlyList<IServiceMaintenanceData>>(
                device.BluetoothService.GetServiceDoorCyclesSinceMaintenance,
                (_, maintenanceData, c) => c.TrySetResult(maintenanceData));
        }

        /// <summary>
        /// The success callback supplies the service and the number; only the number becomes the
        /// result.
        /// </summary>
        public static Task<string> GetSAPManufacturerNumberAsync(this IDevice device, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT)
        {
            // The software version selects which hardware part the number is read from; it
            // defaults to the door's control unit.
            return TaskFromCallbackPatternFactory.CallWithStandardError<IBluetoothService, string, string>(
                (s, e) => device.BluetoothService.GetSAPManufacturerNumber(s, softwareVersion, e),
                (b, sapNumber, c) => c.TrySetResult(sapNumber));
        }

        public static bool IsTeached(this IDevice device)
        {
            // Mock devices report their own flag, so tests never touch the service. Real devices
            // read a deep property chain with no null checks, unlike the serial-number test in
            // GetKindOfDevice.
            switch (device)
            {
                case IMockDevice mockDevice:
                    return mockDevice.IsTeached;
                default:
                    return device.BluetoothService.ServiceState.Data.Service.ServiceProduct.TeachedControl;
            }
        }

        internal static ServiceMode GetCurrentDeviceMode(this IDevice device)
        {
            // Reads the mode the service currently holds; nothing is queried from the device.
            return device.BluetoothService.DeviceMode;
        }

        #endregion
        #region AsyncDevice Wrapper

        public static IAsyncDevice WrapAsync(this IDevice device)
        {
            // Uses the global MvvmCross container; the overload below allows a specific container
            // to be passed instead.
            return device.WrapAsync(Mvx.IoCProvider);
        }

        public static IAsyncDevice WrapAsync(this IDevice device, IMvxIoCProvider iocProvider)
        {
            // IoCConstruct matches the anonymous object's property name to the AsyncDevice
            // constructor parameter named device, and the container resolves the other
            // dependencies. Each call creates a new wrapper.
            return iocProvider.IoCConstruct<AsyncDevice>(new { device });
        }

        #endregion
    }
}
