/*
 * Applies a template's snapshot values to the menu lifecycle, restricted to the menus that the
 * subclass's Filter admits, and then runs a value-correcting condition pass over the whole
 * lifecycle. When no template was given, the stage reports it needs no execution, and ExecuteAsync
 * returns true without touching the lifecycle.
 */
namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	using System.Threading.Tasks;
	using App.Core.BlueConnect.Api.Devices;
	using Filters;
	using Menus;
	using Menus.Concept;
	using Menus.Conditions.Visitors;
	using Menus.Data;
	using Payload;
	using Templating;

	public abstract class ApplyFilteredTemplateStage : BaseDeviceStage
	{
		protected ApplyFilteredTemplateStage(
			IMenuLifecycle menuLifecycle,
			IAsyncDevice device,
			Templating.Template template = null)
			: base(menuLifecycle, device)
		{
			Template = template;
		}

		public override bool NeedsExecute => Template != null;

		protected abstract IFilter<Menu> Filter { get; }

		protected Templating.Template Template { get; }

		public override Task<bool> ExecuteAsync(DevicePayload payload)
		{
			if (Template == null)
			{
				return Task.FromResult(true);
			}

			// Template values go in as user-initiated, and only menus passing Filter receive them.
			Lifecycle.ApplyValues(Template.Snapshot, ValueOrigin.UserInitiated, Filter);

			// Corrections that the condition pass makes after the template values are written are
			// tagged as system-originated, so they stay apart from the user-initiated template
			// values.
			ValueCorrectingConditionVisitor visitor = new ValueCorrectingConditionVisitor(ValueOrigin.System);
			visitor.Visit(Lifecycle);

			return Task.FromResult(true);
		}
	}
}
