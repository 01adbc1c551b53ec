/*
 * Maps mock token codes to device ids and back, and builds mock devices from either. A code string
 * is tokenized, the resulting tokens are turned into a numeric identifier by an
 * IdentifiableTokenCollection built from the registry's known tokens, and that identifier is
 * written into a freshly generated Guid through DeviceIdBuilder. In the other direction, the
 * identifier is read back out of a Guid and turned into tokens, and the tokens are passed with the
 * id to the factory, which builds the device.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Token = Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes.Token;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class DeviceMocker : IDeviceMocker
    {
        private readonly IdentifiableTokenCollection _tokens;
        private readonly IMockDeviceFactory _factory;
        private readonly MockCodeTokenizer _tokenizer = new MockCodeTokenizer();

        public DeviceMocker() : this(new DefaultMocks()) { }

        /// <summary>
        /// The factory is built over the same registry, so the tokens an id can encode and the
        /// tokens the factory can resolve come from one source.
        /// </summary>
        public DeviceMocker(IMockDeviceFactoryRegistry mocks) : this(mocks, new MockDeviceFactory(mocks))
        { }

        public DeviceMocker(IMockDeviceFactoryRegistry mocks, IMockDeviceFactory factory)
        {
            Guard.NotNull(mocks, nameof(mocks));
            Guard.NotNull(factory, nameof(factory));
            _factory = factory;
            _tokens = new IdentifiableTokenCollection(mocks.KnownTokens);
        }

        /// <inheritdoc />
        public bool IsMock(IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            return IsMock(device.DeviceId);
        }

        /// <inheritdoc />
        public bool IsMock(Guid deviceId)
        {
            var identifier = TokenIdentifierFromDeviceId(deviceId);
            var tokens = TokensFromTokenIdentifier(in identifier);
            // A device counts as a mock only if its embedded identifier is not above the largest
            // identifier the known tokens allow and also decodes to at least one token.
            return identifier <= _tokens.MaxIdentifier && tokens.Count > 0;
        }

        /// <inheritdoc />
        public bool IsMockTokenCode(string code)
        {
            // Only the prefix is checked, and case is ignored, so "MockAnything" passes even if
            // the tokens after the prefix are unknown.
            Guard.NotNull(code, nameof(code));
            // Valid tokens start with 'mock'
            return code.StartsWith("mock", StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc />
        public IDevice CreateDevice(MockingDeviceExplorer deviceExplorer, Guid deviceId)
        {
            var identifier = TokenIdentifierFromDeviceId(deviceId);
            var tokens = TokensFromTokenIdentifier(identifier);
            // The caller's id is passed through unchanged, so a device rebuilt from an id reports
            // that same id.
            return _factory.Create(deviceId, tokens, deviceExplorer);
        }

        /// <inheritdoc />
        public IDevice CreateDeviceFromTokenCode(MockingDeviceExplorer deviceExplorer, string code)
        {
            var tokens = ParseTokens(code);
            return CreateDevice(deviceExplorer, in tokens);
        }

        /// <inheritdoc />
        public Guid CreateDeviceIdFromTokenCode(string code)
        {
            var tokens = ParseTokens(code);
            var identifier = TokenIdentifierFromTokens(tokens);
            return DeviceIdFromTokenIdentifier(identifier);
        }

        private IDevice CreateDevice(MockingDeviceExplorer deviceExplorer, in TokenCollection tokens)
        {
            var identifier = TokenIdentifierFromTokens(tokens);
            // A new Guid is drawn on each call, so creating devices from the same code twice gives
            // two different ids that carry the same token identifier.
            var deviceId = DeviceIdFromTokenIdentifier(identifier);
            return _factory.Create(deviceId, tokens, deviceExplorer);
        }

        private static Guid DeviceIdFromTokenIdentifier(uint identifier)
        {
            var guid = Guid.NewGuid();
            return new DeviceIdBuilder(in guid)
                   .ClearLastSection()
                   .SetTokenIdentifier(identifier).Value;
        }

        private TokenCollection ParseTokens(string code)
        {
            return _tokenizer.Tokenize(code);
        }

        private static uint TokenIdentifierFromDeviceId(Guid deviceId)
        {
            return new DeviceIdBuilder(deviceId).GetTokenIdentifier();
        }

        private uint TokenIdentifierFromTokens(in TokenCollection tokens)
        {
            return _tokens.GetIdentifier(tokens);
        }

        private TokenCollection TokensFromTokenIdentifier(in uint identifier)
        {
            return _tokens.GetTokens(identifier);
        }
    }
}
