/*
 * Page shown for a device connection while BLE is not usable. It closes itself once the embedded
 * BleAvailabilityViewModel reports full availability. Prepare stores the connection, and
 * Initialize runs a first availability check before the base initialization. A weak subscription
 * on IsFullyAvailable drives the closing. CancelCommand disconnects the device and closes the page
 * only after a successful or forced disconnect.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.WeakSubscription;

namespace Torvitec.BlueControl.Core.Bluetooth
{
	public class BleUnavailableViewModel : PageViewModel<IDeviceConnection>, IHasCancelCommand
	{
		private readonly IMvxNavigationService _navigationService;
		private IMvxAsyncCommand _cancelCommand;
		private IDeviceConnection _deviceConnection;
		private IDisposable _bleAvailabilityChangedSubscription;


		public BleUnavailableViewModel(
			MvvmCross.IoC.IMvxIoCProvider iocProvider,
			IMvxNavigationService navigationService)
		{
			Guard.NotNull(navigationService, nameof(navigationService));
			Guard.NotNull(iocProvider, nameof(iocProvider));

			_navigationService = navigationService;

			// Built through the container so its dependencies are injected. This page disposes it
			// in Dispose.
			BleAvailability = iocProvider.IoCConstruct<BleAvailabilityViewModel>();
			// The subscription token is kept in a field for the page's lifetime and disposed in
			// Dispose.
			_bleAvailabilityChangedSubscription = BleAvailability.WeakSubscribe(() => BleAvailability.IsFullyAvailable, OnBleAvailabilityChanged);
		}

		public override async Task Initialize()
		{
			// The first check runs here. A page opened while BLE is already usable moves
			// IsFullyAvailable to true and closes at once.
			await BleAvailability.UpdateAsync().ConfigureAwait(false);
			await base.Initialize().ConfigureAwait(false);
		}

		public override void Prepare(IDeviceConnection parameter)
		{
			Guard.NotNull(parameter, "parameter");
			base.Prepare(parameter);
			_deviceConnection = parameter;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			_bleAvailabilityChangedSubscription?.Dispose();
			_bleAvailabilityChangedSubscription = null;
			 
			BleAvailability?.Dispose();
			BleAvailability = null;
		}


		public BleAvailabilityViewModel BleAvailability { get; set; }

		public IMvxAsyncCommand CancelCommand
		{
			get
			{
				return _cancelCommand ??
					   (_cancelCommand = new MvxAsyncCommand(Disconnect));
			}
		}
		/// <summary>
		/// The explicit interface member returns null, and only the public CancelCommand performs
		/// the disconnect.
		/// </summary>
		ICommand IHasCancelCommand.CancelCommand => null;


		private void OnBleAvailabilityChanged(object sender, PropertyChangedEventArgs e)
		{
			// The value is read again here, so only a change to available closes the page.
			if (BleAvailability.IsFullyAvailable)
			{
				_navigationService.Close(this);
			}
		}

		private async Task Disconnect()
		{
			if (_deviceConnection != null)
			{
				var disconnectCommand = CommandFactory.Default.Create<DisconnectFromDeviceAsyncCommand>(new DisconnectFromDeviceCommandParameter
	(_deviceConnection));
				await disconnectCommand.ExecuteAsync().ConfigureAwait(false);
				// On any other result the connection is kept and the page stays open.
				if (disconnectCommand.Result == DisconnectFromDeviceResult.SuccessfullyDisconnected ||
					disconnectCommand.Result == DisconnectFromDeviceResult.ForcefullyDisconnected)
				{
					// Cleared before closing, so a repeated cancel does nothing.
					_deviceConnection = null;
					await _navigationService.Close(this).ConfigureAwait(false);
				}
			}
		}
	}
}
