/*
 * Builds a mock device in two steps. First the registry picks a root device from the tokens. Then
 * every token, the root's own token included, is applied in order through the decorator the
 * registry resolves for it, and each decorator wraps the result of the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Token = Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes.Token;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class MockDeviceFactory : IMockDeviceFactory
    {
        private readonly IMockDeviceFactoryRegistry _registry;

        public MockDeviceFactory(IMockDeviceFactoryRegistry registry)
        {
            _registry = registry;
        }

        public IDevice Create(Guid deviceId, IReadOnlyCollection<Token> tokens, MockingDeviceExplorer deviceExplorer)
        {
            // Order matters here. With the tokens supramatic, teached, disconnecting and the
            // default registry, a SupraMatic4 device is wrapped first by the teached decoration
            // and then by the disconnecting one.
            return tokens.Aggregate(CreateRoot(in deviceId, in tokens, in deviceExplorer), 
                                    (IMockDevice current, Token token) => Decorate(in current, in token, in deviceExplorer));
        }

        private IMockDevice CreateRoot(in Guid deviceId, in IReadOnlyCollection<Token> tokens, in MockingDeviceExplorer deviceExplorer)
        {
            var rootFactory = _registry.ResolveRootFactory(tokens);
            return rootFactory(deviceExplorer, deviceId);
        }

        private IMockDevice Decorate(in IMockDevice device, in Token token, in MockingDeviceExplorer deviceExplorer)
        {
            var decoratorFactory = _registry.ResolveDecoratorFactory(token);
            return decoratorFactory(deviceExplorer, device);
        }
    }
}
