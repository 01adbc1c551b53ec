/*
 * Fills the control-information section for the ST_545 and ST_560 door controls. Rows come in a
 * fixed order: incomplete door cycles, last maintenance, the MenuValueKraftbegrenzungTorAuf
 * setting when valid, initial commissioning, control name and engine name. The menu-value row
 * takes its label and formatting from the menu concept, so it is the only row whose label is not a
 * fixed localized string.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	using Device.Api.Data;
	using Localization;
	using Menus.Concept;
	using Menus.Concept.Indexing;
	using SAL.BlueConnect.API.Devices.Info;

	[ControlTypeDependent(Product.ST_545, Product.ST_560)]
	public sealed class DoorControlInformationSectionBuilder : BaseControlInformationSectionBuilder
	{
		public DoorControlInformationSectionBuilder(
			MenuConcept menuConcept)
			: base(menuConcept)
		{
		}

		protected override void BuildItems(
			ControlOverviewInformation controlInformation)
		{
			AddDoorCycles(controlInformation);

			AddValueInfo(Strings.ServiceAndMaintenanceHeaderRowLastMaintenance, GetLastMaintenanceValue(controlInformation));

			// An invalid menu value adds no row, so the section has one row fewer.
			if (controlInformation.MenuValueKraftbegrenzungTorAuf.IsValid)
			{
				AddMenuValueInfo(controlInformation.MenuValueKraftbegrenzungTorAuf);
			}

			AddValueInfo(
				Strings.ServiceAndMaintenanceHeaderRowInitialCommissioning,
				Format(controlInformation.DateOfInitialCommissioning)
			);

			// The control name is resolved from both the control and the engine.
			AddValueInfo(
				Strings.ServiceAndMaintenanceHeaderRowControlType,
				MenuConceptIndex.ControlNameFor(controlInformation.Control, controlInformation.Engine)
			);

			AddValueInfo(
				Strings.ServiceAndMaintenanceHeaderRowEngineType,
				MenuConceptIndex.EngineNameOf(controlInformation.Engine)
			);
		}

		private void AddDoorCycles(ControlOverviewInformation controlInformation)
		{
			// Shows incomplete cycles with the default label, unlike the dock-leveller builder,
			// which uses complete cycles and a custom label.
			var doorCyclesViewModel = new DoorCyclesViewModel(controlInformation.IncompleteDoorOperatingCycles);
			Result.Add(doorCyclesViewModel);
		}
	}
}
