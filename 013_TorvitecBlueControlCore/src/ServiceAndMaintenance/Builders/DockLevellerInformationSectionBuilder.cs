/*
 * Fills the control-information section for the dock-leveller product. Rows appear in a fixed
 * order: complete operating cycles with a dock-leveller-specific label, last maintenance date or
 * the never-maintained text, initial commissioning date, and control name. No engine row is added,
 * unlike the door-control builder.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	using Device.Api.Data;
	using Localization;
	using Menus.Concept;
	using Menus.Concept.Indexing;
	using SAL.BlueConnect.API.Devices.Info;

	/// <summary>
	/// Ties this builder to the ST_560_DOCK_LEVELLER product.
	/// </summary>
	[ControlTypeDependent(Product.ST_560_DOCK_LEVELLER)]
	public sealed class DockLevellerInformationSectionBuilder : BaseControlInformationSectionBuilder
	{
		public DockLevellerInformationSectionBuilder(
			MenuConcept menuConcept)
			: base(menuConcept)
		{
		}

		protected override void BuildItems(
			ControlOverviewInformation controlInformation)
		{
			AddDoorCycles(controlInformation);

			AddValueInfo(Strings.ServiceAndMaintenanceHeaderRowLastMaintenance, GetLastMaintenanceValue(controlInformation));

			AddValueInfo(
				Strings.ServiceAndMaintenanceHeaderRowInitialCommissioning,
				Format(controlInformation.DateOfInitialCommissioning)
			);

			AddValueInfo(
				Strings.ServiceAndMaintenanceHeaderRowControlType,
				MenuConceptIndex.ControlNameFor(controlInformation.Control, controlInformation.Engine)
			);
		}

		private void AddDoorCycles(ControlOverviewInformation controlInformation)
		{
			// Uses the complete cycle count, while the door-control builder shows incomplete
			// cycles, and overrides the cycles label for this product.
			var doorCyclesViewModel = new DoorCyclesViewModel(controlInformation.CompleteDoorOperatingCycles)
			{
				LabelDoorCycles = Strings.ServiceAndMaintenanceHeaderRowDocklevellerOperatingCycles
			};
			Result.Add(doorCyclesViewModel);
		}
	}
}
