/*
 * Resolves mock factories from tokens. One root factory, chosen from the whole token set, builds
 * the base device, and each token's decorator factory takes a mock device and returns one, so
 * decorators can be applied in turn.
 */
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
	public delegate IMockDevice RootDeviceFactory(MockingDeviceExplorer deviceExplorer, System.Guid deviceId);
	public delegate IMockDevice DecoratorFactory(MockingDeviceExplorer deviceExplorer, IMockDevice device);

	public interface IMockDeviceFactoryRegistry
	{
		IReadOnlyCollection<Token> KnownTokens { get; }

		RootDeviceFactory ResolveRootFactory(in IReadOnlyCollection<Token> tokens);
		DecoratorFactory ResolveDecoratorFactory(in Token token);
	}
}
