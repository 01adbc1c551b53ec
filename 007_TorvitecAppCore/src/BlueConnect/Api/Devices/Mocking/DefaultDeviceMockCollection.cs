/*
 * Builds the fixed list of mock device configurations, each pairing a code prefix with a
 * sequential id postfix and a factory that takes the explorer and a device id. A factory creates
 * one concrete mock device and wraps it in one or more behaviour wrappers through the private
 * helpers. The outermost wrapper is the device that DeviceMockConfiguration.CreateDevice returns.
 * DeviceMockConfiguration writes the postfix into the last bytes of a generated id, and
 * EqualDeviceIdPostfix later reads it back to find the matching entry.
 */
using System.Collections;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// A collection of default mocked devices.
    /// </summary>
    public class DefaultDeviceMockCollection : IEnumerable<DeviceMockConfiguration>
    {
        /// <summary>
        /// Entries come out in a fixed order. The position of an entry decides its postfix, so
        /// inserting, removing or reordering entries moves the postfixes of later entries. Ids
        /// already made with the old numbers would then match different configurations.
        /// </summary>
        public IEnumerator<DeviceMockConfiguration> GetEnumerator()
        {
            // This is a local of the iterator, so every enumeration starts again at 1. The 22
            // entries get postfixes 1 through 22 in yield order.
            int postfix = 1;

            yield return new DeviceMockConfiguration("mock:supramatic:bestcase", postfix++, (explorer, id) => AlwaysDiscovered(explorer, new SupraMatic4MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:supramatic4v2:bestcase", postfix++, (explorer, id) => AlwaysDiscovered(explorer, new SupraMatic4V2MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:supramatic4Renesas:bestcase", postfix++, (explorer, id) => AlwaysDiscovered(explorer, new SupraMatic4RenesasMockDevice(id)));
            yield return new DeviceMockConfiguration("mock:weltario:bestcase", postfix++, (explorer, id) => AlwaysDiscovered(explorer, new HETS24BLEMockDevice(id)));
            yield return new DeviceMockConfiguration("mock:wa500fu:bestcase", postfix++, (explorer, id) => AlwaysDiscovered(explorer, new WA500FUEngineMockDevice(id)));

            // These factories ignore the explorer argument, because NoInternalId takes only the
            // device.
            yield return new DeviceMockConfiguration("mock:weltario:neverconnecting", postfix++, (explorer, id) => NoInternalId(new HETS24BLEMockDevice(id)));
            yield return new DeviceMockConfiguration("mock:supramatic:neverconnecting", postfix++, (explorer, id) => NoInternalId(new SupraMatic4MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:supramatic4v2:neverconnecting", postfix++, (explorer, id) => NoInternalId(new SupraMatic4V2MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:rollmatic2:neverconnecting", postfix++, (explorer, id) => NoInternalId(new RollMatic2MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:wa500fu:neverconnecting", postfix++, (explorer, id) => NoInternalId(new WA500FUEngineMockDevice(id)));
           
            yield return new DeviceMockConfiguration("mock:weltario:rarelyconnecting", postfix++, (explorer, id) => RarelyConnecting(explorer, new HETS24BLEMockDevice(id)));
            yield return new DeviceMockConfiguration("mock:supramatic:rarelyconnecting", postfix++, (explorer, id) => RarelyConnecting(explorer, new SupraMatic4MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:supramatic4v2:rarelyconnecting", postfix++, (explorer, id) => RarelyConnecting(explorer, new SupraMatic4V2MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:rollmatic2:rarelyconnecting", postfix++, (explorer, id) => RarelyConnecting(explorer, new RollMatic2MockDevice(id)));
            yield return new DeviceMockConfiguration("mock:wa500fu:rarelyconnecting", postfix++, (explorer, id) => RarelyConnecting(explorer, new WA500FUEngineMockDevice(id)));

            // Wrappers nest from the inside out. Here Teached wraps the engine device, and
            // AlwaysDiscovered wraps the result.
            yield return new DeviceMockConfiguration("mock:wa500fu:bestcase:teached", postfix++, (explorer, id) => AlwaysDiscovered(explorer, Teached(new WA500FUEngineMockDevice(id))));
            // The four bytes go through the params array of
            // FailsSequenceEventsExecutionForMenuNumbers to the wrapper's constructor.
            yield return new DeviceMockConfiguration("mock:wa500fu:failsLearningTrip", postfix++, (explorer, id) => AlwaysDiscovered(explorer, FailsSequenceEventsExecutionForMenuNumbers(new WA500FUEngineMockDevice(id), 12, 13, 21, 22)));
            yield return new DeviceMockConfiguration("mock:wa500fu:disconnecting:unteached", postfix++, (explorer, id) => Disconnecting(new WA500FUEngineMockDevice(id)));
            yield return new DeviceMockConfiguration("mock:wa500fu:disconnecting:teached", postfix++, (explorer, id) => Disconnecting(Teached(new WA500FUEngineMockDevice(id))));
            // Unlike most entries, this device is not wrapped in AlwaysDiscovered. Teached is the
            // outermost wrapper, around FailsRetrievingErrors.
            yield return new DeviceMockConfiguration("mock:wa500fu:failsRetrievingErrors:teached", postfix++, (explorer, id) => Teached(FailsRetrievingErrors(new WA500FUEngineMockDevice(id))));
            yield return new DeviceMockConfiguration("mock:wa500fu:futureRelease:teached", postfix++, (explorer, id) => Teached(FutureReleaseMockDevice(new WA500FUEngineMockDevice(id))));
            yield return new DeviceMockConfiguration("mock:rollmatic2:bestcase", postfix++, (explorer, id) => AlwaysDiscovered(explorer, new RollMatic2MockDevice(id)));
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic iterator, so both give the same
        /// entries and postfixes.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Every helper has the same generic constraint. Nesting, as in
        /// Teached(FailsRetrievingErrors(...)), only compiles if the inner wrapper type itself
        /// implements IDevice, IBluetoothService and IMockDevice.
        /// </summary>
        private static AlwaysDiscoveredMockDevice<T> AlwaysDiscovered<T>(MockingDeviceExplorer explorer, T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            // The third constructor argument is fixed at double.MinValue for every entry built
            // through this helper.
            return new AlwaysDiscoveredMockDevice<T>(explorer, device, double.MinValue);
        }

        private static NoInternalIdMockDevice<T> NoInternalId<T>(T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new NoInternalIdMockDevice<T>(device);
        }

        /// <summary>
        /// Like AlwaysDiscovered, this wrapper gets the explorer as well as the device.
        /// NoInternalId and the other helpers get only the device.
        /// </summary>
        private static RarelyDiscoveredMockDevice<T> RarelyConnecting<T>(MockingDeviceExplorer explorer, T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new RarelyDiscoveredMockDevice<T>(explorer, device);
        }

        private static TeachedMockDevice<T> Teached<T>(T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new TeachedMockDevice<T>(device);
        }

        /// <summary>
        /// With params, callers can list the menu numbers inline. A call with no numbers passes an
        /// empty array.
        /// </summary>
        private static FailsSomeSequenceEventsMockDevice<T> FailsSequenceEventsExecutionForMenuNumbers<T>(T device, params byte[] menuNumbers) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new FailsSomeSequenceEventsMockDevice<T>(device, menuNumbers);
        }

        private static DisconnectingMockDevice<T> Disconnecting<T>(T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new DisconnectingMockDevice<T>(device);
        }

        private static InitiallyFailsRetrievingErrorsMockDevice<T> FailsRetrievingErrors<T>(T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new InitiallyFailsRetrievingErrorsMockDevice<T>(device);
        }

        private static FutureReleaseMockDevice<T> FutureReleaseMockDevice<T>(T device) where T : class, IDevice, IBluetoothService, IMockDevice {
            return new FutureReleaseMockDevice<T>(device);
        }
    }
}
