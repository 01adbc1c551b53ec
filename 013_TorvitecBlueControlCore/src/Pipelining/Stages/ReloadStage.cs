/*
 * Re-reads menu values from the device as the stage for reload requests. It merges the run's
 * requests into one. While a loading dialog shows, it loads either all properties or only the
 * requested menu ids. It writes the values of menus known to the menu concept back into the
 * context as initial values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.Core;
using MvvmCross.Localization;
using SAL.BlueConnect.API;

namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	public class ReloadStage : BaseDeviceStage<ReloadRequest>
	{
		private readonly IUserDialogs _userDialogs;
		private readonly IConnectionAwareContext _context;

		public ReloadStage(IMenuLifecycle menuLifecycle, IAsyncDevice device, IConnectionAwareContext context, IUserDialogs userDialogs)
			: base(menuLifecycle, device)
		{
			Guard.NotNull(context, nameof(context));
			Guard.NotNull(userDialogs, nameof(userDialogs));

			_userDialogs = userDialogs;
			_context = context;
		}

		protected override async Task<bool> ExecuteAsync(DevicePayload payload, IEnumerable<ReloadRequest> requests)
		{
			await Task.Delay(500).ConfigureAwait(false);

			// Without a connection nothing is read, and the stage still reports success.
			if (!_context.Connection.IsConnected)
				return true;

			ReloadRequest request = AccumulateRequests(requests);
			using (_userDialogs.Loading(Strings.ServiceAndMaintenanceSettingsReloadingTitle))
			{
				await ReloadAllMenusFromDeviceAsync(request).ConfigureAwait(false);
			}

			return true;
		}

		private static ReloadRequest AccumulateRequests(IEnumerable<ReloadRequest> requests)
		{
			Guard.NotNull(requests, nameof(requests));

			// A request of kind All covers everything; otherwise the menu sets are united, e.g.
			// {1, 2} and {2, 5} become one request for {1, 2, 5}.
			ReloadRequest globalReload = requests.FirstOrDefault(r => r.ReloadKind == ReloadKind.All);
			return globalReload ?? new ReloadRequest(new HashSet<MenuIndex>(requests.SelectMany(r => r.MenusToReload)));
		}

		private async Task ReloadAllMenusFromDeviceAsync(ReloadRequest request)
		{
			SortedDictionary<byte, SortedSet<short>> properties = await LoadValuesFromControlAsync(request).ConfigureAwait(false);

			IMenuValuesSnapshot snapshot = properties.FromDeviceProperties();
			KnownMenusFilter filter = new KnownMenusFilter(Lifecycle.MenuConcept);
			// Device values for menus absent from the concept are filtered out.
			foreach ((MenuIndex index, short value) in snapshot.ApplyFilter(filter))
			{
				_context.SetMenuValue(index, value, ValueOrigin.Initial);
			}
		}

		private Task<SortedDictionary<byte, SortedSet<short>>> LoadValuesFromControlAsync(ReloadRequest request)
		{
			if (request.ReloadKind == ReloadKind.All)
			{
				return Device.LoadPropertiesAsync();
			}

			// Partial reloads pass only the Id of each menu index to the device.
			byte[] menuIds = request.MenusToReload.Select(index => index.Id).ToArray();
			return Device.LoadPropertiesAsync(menuIds);
		}
	}
}
