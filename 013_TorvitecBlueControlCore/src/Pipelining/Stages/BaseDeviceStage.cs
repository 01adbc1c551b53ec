/*
 * Provides the common base for pipeline stages that act on a device through a menu lifecycle. Both
 * dependencies are checked for null once and exposed to subclasses. The generic variant pops the
 * payload's sorted requests of one request type and hands them to the subclass, short-circuiting
 * when there are none.
 */
namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Threading.Tasks;
	using App.Core.BlueConnect.Api.Devices;
	using Torvitec.Core;
	using Torvitec.Core.Linq;
	using Menus;
	using Payload;

	public abstract class BaseDeviceStage : Stage<DevicePayload>
	{
		protected BaseDeviceStage(IMenuLifecycle menuLifecycle, IAsyncDevice device)
		{
			Guard.NotNull(menuLifecycle, nameof(menuLifecycle));
			Guard.NotNull(device, nameof(device));

			Lifecycle = menuLifecycle;
			Device = device;
		}

		protected IMenuLifecycle Lifecycle { get; }

		protected IAsyncDevice Device { get; }

		/// <summary>
		/// Stages run by default; subclasses narrow this.
		/// </summary>
		public override bool NeedsExecute => true;

		/// <summary>
		/// The parameterless entry point forwards a null payload. The generic subclass rejects a
		/// null payload, so stages of that kind need the payload overload.
		/// </summary>
		public override Task<bool> ExecuteAsync() => ExecuteAsync(null);
	}

	public abstract class BaseDeviceStage<TWorkStep> : BaseDeviceStage
		where TWorkStep : IControlRequest
	{
		protected BaseDeviceStage(IMenuLifecycle menuLifecycle, IAsyncDevice device)
			: base(menuLifecycle, device)
		{
		}

		protected abstract Task<bool> ExecuteAsync(
			DevicePayload payload,
			[SuppressMessage("ReSharper", "ParameterTypeCanBeEnumerable.Global")]
			IEnumerable<TWorkStep> requests);

		#region - Stage -

		public override Task<bool> ExecuteAsync(DevicePayload payload)
		{
			Guard.NotNull(payload, nameof(payload));

			// Popping removes these requests from the payload, so a later stage for the same type
			// finds none. ToList materialises them once before the emptiness check.
			var requests = payload.PopSortedRequestsFor<TWorkStep>().ToList();
			// With zero matching requests the subclass is never called and the stage reports
			// success. With, say, two requests, both are passed in the order the payload sorted
			// them.
			if (requests.IsEmpty())
			{
				return Task.FromResult(true);
			}

			return ExecuteAsync(payload, requests);
		}

		#endregion
	}
}
