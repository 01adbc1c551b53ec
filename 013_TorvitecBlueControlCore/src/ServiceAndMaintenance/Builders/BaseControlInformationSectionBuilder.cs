/*
 * Builds the list of row view models for a control-information section. Build checks its inputs,
 * starts a fresh list in Result, lets the subclass's BuildItems fill it through the protected
 * helpers, then hands the list back and clears Result. Result is therefore only valid during a
 * Build call, and since it is a per-instance field, one instance should run one Build at a time.
 * The device argument is checked for null but not passed to BuildItems.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using App.Core.BlueConnect.Api.Devices;
	using App.Core.BlueConnect.Api.Model;
	using App.Core.ViewModels;
	using Device.Api.Data;
	using Extensions;
	using Torvitec.Core;
	using Localization;
	using Menus.Concept;
	using Menus.Concept.Indexing;
	using Menus.Formatting;

	public abstract class BaseControlInformationSectionBuilder : IControlInformationSectionBuilder
	{
		private readonly MenuConcept _menuConcept;

		/// <summary>
		/// Holds the rows of the Build in progress; it is null outside Build, so helpers called at
		/// any other time fail.
		/// </summary>
		protected List<BaseItemViewModel> Result { get; private set; } = null!;

		protected BaseControlInformationSectionBuilder(
			MenuConcept menuConcept)
		{
			Guard.NotNull(menuConcept, nameof(menuConcept));
			_menuConcept = menuConcept;
		}

		#region - IControlInformationSectionBuilder -

		public IReadOnlyList<BaseItemViewModel> Build(
			IAsyncDevice device,
			ControlOverviewInformation controlInformation)
		{
			Guard.NotNull(device, nameof(device));
			Guard.NotNull(controlInformation, nameof(controlInformation));

			PrepareResultList();

			BuildItems(controlInformation);

			return FinalizeResultList();
		}

		#endregion

		private void PrepareResultList() => Result = new List<BaseItemViewModel>();

		private IReadOnlyList<BaseItemViewModel> FinalizeResultList()
		{
			var result = Result;

			// Clearing the field means the returned list is not modified by a later Build, which
			// creates a new list instead.
			Result = null!;

			return result;
		}

		protected abstract void BuildItems(ControlOverviewInformation controlInformation);

		/// <summary>
		/// Formats the maintenance date when present; with no date recorded, returns the localized
		/// never-maintained text.
		/// </summary>
		protected string GetLastMaintenanceValue(ControlOverviewInformation controlInformation)
		{
			if (controlInformation.DateOfLastMaintenance.HasValue)
			{
				return Format(controlInformation.DateOfLastMaintenance.Value);
			}
			return Strings.ServiceAndMaintenanceNeverMaintained;
		}

		/// <summary>
		/// The menu value deconstructs into a menu index and a raw value. The index selects the
		/// menu from the concept, which supplies the row label, and MenuValueFormatter renders the
		/// value for that menu.
		/// </summary>
		protected void AddMenuValueInfo(MenuValue menuValue)
		{
			var (index, value) = menuValue;

			var menu = _menuConcept.MenuAtIndex(index);
			var formatted = MenuValueFormatter.Format(menu, value);

			AddValueInfo(menu.Text, formatted);
		}

		/// <summary>
		/// Uses the current culture's default date format, regardless of any culture chosen
		/// elsewhere.
		/// </summary>
		protected static string Format(DateOnly date) => date.ToString(CultureInfo.CurrentCulture);

		protected void AddValueInfo(
			string label,
			string value)
		{
			Result.Add(new ValueInfoViewModel(
				label,
				value
			));
		}
	}
}
