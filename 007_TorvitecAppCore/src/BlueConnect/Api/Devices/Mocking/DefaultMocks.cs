using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using System.Linq;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Default mock device generator manager.
    /// </summary>
    public class DefaultMocks : IMockDeviceFactoryRegistry
    {
        /// <summary>
        /// Root tokens choose the base device; the first token in a code that matches one of these
        /// keys wins, and a code with none of them cannot be built.
        /// </summary>
        private readonly Dictionary<Token, RootDeviceFactory> _roots;
        private readonly Dictionary<Token, DecoratorFactory> _decorators;

        public DefaultMocks()
        {
            // Root factories ignore the explorer argument and build the device only from the id
            // they are given.
            _roots = new Dictionary<Token, RootDeviceFactory>
            {
                [T("supramatic")] = (_, deviceId) => SupraMatic4(deviceId),
                [T("supramatic4v2")] = (_, deviceId) => SupraMatic4V2(deviceId),
                [T("supramatic4renesas")] = (_, deviceId) => SupraMatic4V2Renesas(deviceId),
                [T("rollmatic2")] = (_, deviceId) => RollMatic2(deviceId),
                [T("silentdrive2")] = (_, deviceId) => SilentDrive2(deviceId),
                [T("weltario")] = (_, deviceId) => HETS24BLE(deviceId),
                [T("wa500fu")] = (_, deviceId) => WA500FUEngine(deviceId),
                [T("ito500fu")] = (_, deviceId) => ITO500FUEngine(deviceId),
                [T("dockleveller560")] = (_, deviceId) => Dockleveller(deviceId),
            };

            // Every token in a code is also run through this table, root tokens included, and a
            // token with no entry here leaves the device unchanged.
            _decorators = new Dictionary<Token, DecoratorFactory>
            {
                [T("control545")] = (explorer, device) => Control545(device),
                [T("control560")] = (explorer, device) => Control560(device),
                [T("bestcase")] = AlwaysDiscovered,
                [T("neverconnecting")] = (explorer, device) => NoInternalId(device),
                [T("rarelyconnecting")] = RarelyConnecting,
                [T("teached")] = (explorer, device) => Teached(device),
                [T("unteached")] = (explorer, device) => device,
                [T("disconnecting")] = (explorer, device) => Disconnecting(device),
                [T("failslearningtrip")] = (explorer, device) => FailsLearningTrip(device),
                [T("failsretrievingerrors")] = (explorer, device) => FailsRetrievingErrors(device),
                //Version overrides
                [T("futurerelease")] = (explorer, device) => VersionedMockDevice(device, new ControlVersion("00.xx")),
                [T("00.bu")] = (explorer, device) => VersionedMockDevice(device, new ControlVersion("00.bu")),
            };

            // The union removes duplicates, so a token present in both tables appears once; its
            // position in this array is what the identifier encoding depends on.
            KnownTokens = _roots.Keys.Union(_decorators.Keys).ToArray();
        }

        public IReadOnlyCollection<Token> KnownTokens { get; }

        /// <summary>
        /// Resolves the root factory for the given set of tokens.
        /// </summary>
        /// <param name="tokens">The tokens to search the root factory for.</param>
        /// <returns>A factory that creates the root device.</returns>
        public RootDeviceFactory ResolveRootFactory(in IReadOnlyCollection<Token> tokens)
        {
            // Tokens are checked in collection order, so with two root tokens in one code the
            // earlier one decides the device type.
            foreach (var token in tokens)
            {
                if (_roots.TryGetValue(token, out var factory)) return factory;
            }

            // Thrown when no token in the collection names a root device, including when the
            // collection is empty.
            throw new DeviceNotFoundException("Can't find a root device factory for the given list of mock device tokens");
        }

        /// <summary>
        /// Resolves the decorator factory for the given token.
        /// </summary>
        /// <param name="token">The token to search the decorator factory for.</param>
        /// <returns>A factory that creates a decorated device. If the factory couldn't be resolved, it returns a factory that just return the source device.</returns>
        public DecoratorFactory ResolveDecoratorFactory(in Token token)
        {
            // Return an empty decorator if no decorator is defined for the given token.
            return _decorators.TryGetValue(token, out var factory) ? factory : EmptyDecorator;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static Token T(string token) => new Token(token);

        #region Default decorator factory

        /// <summary>
        /// Fallback for unknown tokens and for root tokens, so the decoration pass over all tokens
        /// never fails on a lookup.
        /// </summary>
        private static IMockDevice EmptyDecorator(MockingDeviceExplorer deviceexplorer, IMockDevice device) => device;

        #endregion Default decorator factory

        #region Decorator factories

        public static AlwaysDiscoveredDecoration AlwaysDiscovered(MockingDeviceExplorer explorer, IMockDevice device)
        {
            return new AlwaysDiscoveredDecoration(explorer, device);
        }

        /// <summary>
        /// Creates a device that simulates not having any internal id.
        /// </summary>
        /// <param name="device">The source device to decorate.</param>
        /// <returns>A device that generates a random device id but no hints about the internal id.</returns>
        public static NoInternalIdDecoration NoInternalId(IMockDevice device)
        {
            return new NoInternalIdDecoration(device);
        }

        public static RarelyDiscoveredDecoration RarelyConnecting(MockingDeviceExplorer explorer, IMockDevice device)
        {
            return new RarelyDiscoveredDecoration(explorer, device);
        }

        public static TeachedDecoration Teached(IMockDevice device)
        {
            return new TeachedDecoration(device);
        }

        /// <summary>
        /// Menu numbers are passed through as given; an empty list produces a decorator with no
        /// menu numbers to fail.
        /// </summary>
        public static FailsSomeSequenceEventsDecoration FailsSequenceEventsExecutionForMenuNumbers(IMockDevice device, params byte[] menuNumbers)
        {
            return new FailsSomeSequenceEventsDecoration(device, menuNumbers);
        }

        /// <summary>
        /// Creates a device that that randomly cancels a learning trip sequence for some teach modes.
        /// </summary>
        /// <param name="device">The source device to decorate.</param>
        /// <returns>A device that cancels some learning trip attempts.</returns>
        public static IMockDevice FailsLearningTrip(IMockDevice device)
        {
            // Only these four menu numbers are affected; any other sequence runs as the source
            // device does.
            return FailsSequenceEventsExecutionForMenuNumbers(device, 12, 13, 21, 22);
        }

        /// <summary>
        /// Creates a device that simulates the device is in connection timeout state.
        /// </summary>
        /// <param name="device">The source device to decorate.</param>
        /// <returns>A device that is in disconnected state.</returns>
        public static DisconnectingDecoration Disconnecting(IMockDevice device)
        {
            return new DisconnectingDecoration(device);
        }

        /// <summary>
        /// Creates a device that fails retrieving errors information at the first attempt, but it succeeds later.
        /// </summary>
        /// <param name="device">The source device to decorate.</param>
        /// <returns>A device that initially fails retrieving errors information.</returns>
        public static InitiallyFailsRetrievingErrorsDecoration FailsRetrievingErrors(IMockDevice device)
        {
            return new InitiallyFailsRetrievingErrorsDecoration(device);
        }

        /// <summary>
        /// A null version leaves that part of the device as the decorator decides; the token table
        /// here only ever sets the control unit version.
        /// </summary>
        public static VersionedDecoration VersionedMockDevice(
            IMockDevice device, 
            ControlVersion? controlUnitVersion = null, 
            ControlVersion? displayVersion = null)
        {
            return new VersionedDecoration(device, controlUnitVersion, displayVersion);
        }

        public static Control545Decoration Control545(IMockDevice device)
        {
            return new Control545Decoration(device);
        }

        public static Control560Decoration Control560(IMockDevice device)
        {
            return new Control560Decoration(device);
        }

        #endregion Decorator factories

        #region Default root devices

        /// <summary>
        /// The overloads without arguments draw a fresh random id, so each call yields a distinct
        /// device.
        /// </summary>
        public static SupraMatic4MockDevice SupraMatic4(Guid deviceId)
        {
            return new SupraMatic4MockDevice(deviceId);
        }

        public static SupraMatic4MockDevice SupraMatic4()
        {
            return SupraMatic4(Guid.NewGuid());
        }

        public static SupraMatic4V2MockDevice SupraMatic4V2(Guid deviceId)
        {
            return new SupraMatic4V2MockDevice(deviceId);
        }

        public static SupraMatic4RenesasMockDevice SupraMatic4V2Renesas(Guid deviceId)
        {
            return new SupraMatic4RenesasMockDevice(deviceId);
        }

        public static SilentDrive2MockDevice SilentDrive2(Guid deviceId)
        {
            return new SilentDrive2MockDevice(deviceId);
        }

        public static SupraMatic4V2MockDevice SupraMatic4V2()
        {
            return SupraMatic4V2(Guid.NewGuid());
        }

        public static HETS24BLEMockDevice HETS24BLE(Guid deviceId)
        {
            return new HETS24BLEMockDevice(deviceId);
        }

        public static HETS24BLEMockDevice HETS24BLE()
        {
            return HETS24BLE(Guid.NewGuid());
        }

        public static ITO500FUEngineMockDevice ITO500FUEngine(Guid deviceId)
        {
            return new ITO500FUEngineMockDevice(deviceId);
        }

        public static WA500FUEngineMockDevice WA500FUEngine(Guid deviceId)
        {
            return new WA500FUEngineMockDevice(deviceId);
        }

        public static WA500FUEngineMockDevice WA500FUEngine()
        {
            return WA500FUEngine(Guid.NewGuid());
        }

        public static RollMatic2MockDevice RollMatic2(Guid deviceId)
        {
            return new RollMatic2MockDevice(deviceId);
        }

        public static RollMatic2MockDevice RollMatic2()
        {
            return RollMatic2(Guid.NewGuid());
        }

        public static Dockleveller560MockDevice Dockleveller(Guid deviceId)
        {
            return new Dockleveller560MockDevice(deviceId);
        }

        public static Dockleveller560MockDevice Dockleveller()
        {
            return Dockleveller(Guid.NewGuid());
        }

        #endregion Default root devices
    }
}
