/*
 * Applies the parts of a template outside the setup menus. It admits only menus that would be
 * available once the template is applied, and excludes manual-input menus. Availability is judged
 * on a throwaway clone of the lifecycle, so building the filter leaves the real lifecycle
 * unchanged.
 */
namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	using App.Core.BlueConnect.Api.Devices;
	using Contexts;
	using Extensions;
	using Filters;
	using Torvitec.Core;
	using Menus;
	using Menus.Concept;
	using Menus.Conditions.Visitors;
	using Menus.Data;
	using Menus.Filters;
	using Templating;

	/// <summary>
	/// Stage to apply the remaining template.
	/// </summary>
	public class ApplyRemainingTemplateStage : ApplyFilteredTemplateStage
	{
		/// <summary>
		/// Supplies the lifecycle to clone and the lookups the availability filter needs.
		/// </summary>
		private readonly IMenuWorkingContext _context;

		public ApplyRemainingTemplateStage(
			IMenuWorkingContext context,
			IAsyncDevice device,
			Template template = null)
			: base(context.Lifecycle, device, template)
		{
			Guard.NotNull(context, nameof(context));

			_context = context;
		}

		/// <summary>
		/// The filter is rebuilt on each read. It dereferences Template, so it relies on the base
		/// ExecuteAsync having already returned early when Template is null.
		/// </summary>
		protected override IFilter<Menu> Filter
		{
			get
			{
				// Trial-applies the non-setup template values to a clone, so availability reflects
				// the values the template would produce rather than the current ones.
				var lifecycle = _context.Lifecycle.Clone();
				lifecycle.ApplyValues(Template.Snapshot, ValueOrigin.UserInitiated, MenuFilters.Setup.Invert());

				// The corrected values on the clone are tagged Initial, which differs from the
				// System origin the real pass in the base class uses.
				ValueCorrectingConditionVisitor visitor = new ValueCorrectingConditionVisitor(ValueOrigin.Initial);
				visitor.Visit(lifecycle);

				// Combines the non-setup filter, availability judged on the clone's corrected
				// values, and the inverted manual-input filter.
				return new AggregatingFilter<Menu>(
					MenuFilters.Setup.Invert(),
					new AvailableMenuFilter(lifecycle.Values, _context.IdentifierLookup, _context.AvailabilityLookup),
					new ManualInputFilter().Invert()
				);
			}
		}
	}
}
