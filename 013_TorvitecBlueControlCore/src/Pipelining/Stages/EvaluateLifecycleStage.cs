/*
 * Turns the lifecycle's pending menu changes into device requests on the payload as one pipeline
 * stage. It creates a restore point once and walks the pending menus in ascending index order. By
 * menu kind and parameter functional type, it adds transmission, reload and following-procedure
 * requests, then flushes the lifecycle's changes. A pending reset parameter replaces all other
 * scheduling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Logging;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	public class EvaluateLifecycleStage : BaseDeviceStage
	{
		private readonly IMenuWorkingContext _context;
		private readonly IMvxLog _log;

		public EvaluateLifecycleStage(IMenuLifecycle menuLifecycle, IAsyncDevice device, IMenuWorkingContext context, IMvxLogProvider logProvider)
			: base(menuLifecycle, device)
		{
			Guard.NotNull(context, nameof(context));

			_context = context;
			_log = logProvider.GetLogFor(this);
		}

		public override Task<bool> ExecuteAsync(DevicePayload payload)
		{
			// Nothing pending means no requests and no restore point, and the stage still reports
			// success.
			if (!Lifecycle.HasPendingChanges())
				return Task.FromResult(true);

			AddRestorePoint(payload);
			List<StatefulMenu> pendingMenus = Lifecycle.PendingMenus.ToList();
			// Ascending order matters: LearningTripImplicitlyScheduled looks for a request on the
			// menu just before the second manual input menu, so that menu must already be
			// scheduled.
			pendingMenus = pendingMenus.OrderBy(m => m.Index).ToList();
			ScheduleRequests(payload, pendingMenus);
			Lifecycle.FlushChanges();

			return Task.FromResult(true);
		}

		private static void AddReloadRequestForChangedMenus(DevicePayload payload)
		{
			// Reloads exactly the menus that got transmission requests, e.g. transmissions for
			// indices 3 and 7 yield one reload of {3, 7}; it runs after all menus were scheduled.
			HashSet<MenuIndex> menusToReload = EnumerableExtension.ToHashSet(payload.PeekRequestsFor<TransmissionRequest>().Select(r => r.Index));
			payload.AddRequest(new ReloadRequest(menusToReload));
		}

		private void ScheduleRequests(DevicePayload payload, IEnumerable<StatefulMenu> menus)
		{
			menus = menus.ToList();
			// When any pending menu matches the reset parameter filter, only that menu is
			// scheduled and the other pending menus get no requests.
			if (new ResetParameterFilter().TryGetFirst(menus, out StatefulMenu resetParameter))
			{
				ScheduleRequest(payload, resetParameter);
				payload.PopSortedRequestsFor<ReloadRequest>(); // discard reload request which always comes with a reset parameter
				return;
			}

			foreach (StatefulMenu pendingMenu in menus)
			{
				ScheduleRequest(payload, pendingMenu);
			}

			if (payload.ServiceMode == ServiceMode.NONE)
				AddReloadRequestForChangedMenus(payload);
		}

		private void ScheduleRequest(DevicePayload payload, StatefulMenu pendingMenu)
		{
			if (LearningTripImplicitlyScheduled(pendingMenu.Menu, payload))
				return;

			if (pendingMenu.Menu is ManualInputMenu)
			{
				AddLearningTrip(payload, pendingMenu.Index, (short)-1); // value is still unknown. Will be entered before control begins
				return;
			}

			if (pendingMenu.Menu is IParameteredMenu listMenu)
			{
				// Functional list menus also queue a parameterless reload request, next to
				// whatever the parameter processing adds.
				if (listMenu is FunctionalListMenu)
				{
					payload.AddRequest(new ReloadRequest());
				}
				ProcessParameterMenu(payload, pendingMenu, listMenu);
				return;
			}

			AddTransmission(payload, pendingMenu.Index);
		}

		private void ProcessParameterMenu(DevicePayload payload, StatefulMenu pendingMenu, IParameteredMenu listMenu)
		{
			if (!pendingMenu.HasValue)
				return;

			short value = pendingMenu.Value.GetValueOrDefault();
			Parameter parameter = listMenu.ParameterWithValue(value);
			// A value with no matching parameter gives null and is treated like None, as a plain
			// transmission.
			switch (parameter?.FunctionalType)
			{
				case null:
				case ParameterFunctionalType.None:
					AddTransmission(payload, pendingMenu.Index);
					break;
				case ParameterFunctionalType.Functional1:
					// Functional1 runs an automatic following procedure on the same menu with the
					// chosen value.
					AddFollowingProcedure(payload, pendingMenu.Index, value);
					break;
				case ParameterFunctionalType.Functional2:
					AddLearningTrip(payload, pendingMenu.Index, value);
					break;
				case ParameterFunctionalType.Functional3:
					AddTransmission(payload, pendingMenu.Index);
					if (payload.ServiceMode == ServiceMode.NONE) // learning trip is only required in advanced mode
						AddLearningTrip(payload, pendingMenu.Index, value);
					break;
				case ParameterFunctionalType.Functional4:
					// Functional4 transmits, then in ServiceMode.NONE adds a manual learning trip
					// that starts from this menu but targets the first manual input menu.
					AddTransmission(payload, pendingMenu.Index);
					if (payload.ServiceMode == ServiceMode.NONE) // learning trip is only required in advanced mode
						AddLearningTrip(payload, pendingMenu.Index, FindIndexOfFirstManualInputMenu(), -1); // value for manual input menu is still unknown. Will be entered later
					break;
				default:
					// Unknown types are only logged, and the menu gets no request.
					_log.Warn($"Attempt to process a parameter menu with an unknown parameter function type of {parameter.FunctionalType}");
					break;
			}
		}

		private void AddLearningTrip(DevicePayload payload, MenuIndex callingIndex, MenuIndex targetIndex, short value)
			=> payload.AddRequest(new FollowingProcedureRequest(callingIndex, NumberFor(targetIndex), targetIndex, value, ExecutionKind.Manual));

		private void AddLearningTrip(DevicePayload payload, MenuIndex index, short value)
			=> AddLearningTrip(payload, index, index, value);

		private void AddFollowingProcedure(DevicePayload payload, MenuIndex index, short value)
			=> payload.AddRequest(new FollowingProcedureRequest(index, NumberFor(index), index, value, ExecutionKind.Automatic));

		private void AddTransmission(DevicePayload payload, MenuIndex index)
			=> payload.AddRequest(new TransmissionRequest(index));

		private MenuIndex FindIndexOfFirstManualInputMenu()
		{
			IReadOnlyList<Menu> menus = Lifecycle.MenuConcept.Menus;
			// Takes the first manual input menu in concept order; First throws if the concept has
			// none.
			return MenuFilters.ManualInput.Filter(menus).First().Index;
		}

		private MenuNumber NumberFor(MenuIndex index)
			=> Lifecycle.IdentifierLookup.NumberAtIndex(index);

		private void AddRestorePoint(DevicePayload payload)
		{
			if (payload.RestorePoint != null)
				return;

			// Only the first evaluation on a payload creates a restore point; later runs keep it.
			payload.RestorePoint = _context.RestoreManager.CreateRestorePoint();
		}

		/// <summary>
		/// Returns true only for the concept's second manual input menu, and only when a following
		/// procedure already targets the menu one index before it, e.g. second manual menu at 12
		/// and a request targeting 11.
		/// </summary>
		private bool LearningTripImplicitlyScheduled(Menu menu, DevicePayload payload)
		{
			if (!_context.Lifecycle.MenuConcept.Menus.OfType<ManualInputMenu>().ToList().TryGetAt(1, out ManualInputMenu secondManualInputMenu))
				return false;

			if (menu != secondManualInputMenu)
				return false;

			if (payload.PeekRequestsFor<FollowingProcedureRequest>().All(r => r.TargetMenuIndex != menu.Index - 1))
				return false;

			return true;
		}
	}
}
