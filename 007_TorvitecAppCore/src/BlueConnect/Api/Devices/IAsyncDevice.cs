using SAL.BlueConnect.API.Keys;
using System.Threading.Tasks;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System.Collections.Generic;
using System;
using static SAL.BlueConnect.API.Devices.EngineType;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
	/// <summary>
	/// The async API of a single device, tied to a connection and guarded by a command lock.
	/// </summary>
	public interface IAsyncDevice
	{
		IDevice UnderlyingDevice { get; }
		ICommunicationLock CommunicationLock { get; }

		Task<IDeviceConnection> ConnectAsync();
		Task DisconnectAsync();

		/// <summary>
		/// Loads the properties of this device, optionally restricting the loading to specified menu indexes.
		///
		/// Passing <c>null</c> for <paramref name="menuIndexes"/> or an empty collection will result in loading all properties.
		/// Otherwise only the properties of the specified indexes will be read.
		/// </summary>
		[Obsolete("Use LoadPropertiesAsync(IReadOnlyCollection<byte> menuIndexes = null) instead")]
		Task<SortedDictionary<byte, SortedSet<short>>> LoadPropertiesAsync(List<byte> menuIndexes);

		/// <summary>
		/// Loads the properties of this device, optionally restricting the loading to specified menu indexes.
		///
		/// Passing <c>null</c> for <paramref name="menuIndexes"/> or an empty collection will result in loading all properties.
		/// Otherwise only the properties of the specified indexes will be read.
		/// </summary>
		Task<SortedDictionary<byte, SortedSet<short>>> LoadPropertiesAsync(IReadOnlyCollection<byte> menuIndexes = null);

		Task<IReadOnlyList<IServiceData>> GetServiceDataAsync();
		Task SetPropertiesForDeviceAsync(AuthenticationKey key, SortedDictionary<byte, SortedSet<short>> properties);
		/// <summary>
		/// Progress, when given, reports how many properties have been transmitted out of the
		/// total.
		/// </summary>
		Task SetPropertiesForDeviceAsync(SortedDictionary<byte, SortedSet<short>> properties, IProgress<IPropertyTransmissionProgress> transmissionProgress = null);
		/// <summary>
		/// Runs the given action on the device under the supplied authentication key.
		/// </summary>
		Task ExecuteChannelAsync(DeviceAction channel, AuthenticationKey key);

		[Obsolete("Use GetVersionAsync instead.")]
		Task<string> GetSoftwareVersionAsync(SoftwareVersion hardwareKind);

		/// <summary>
		/// versionKind chooses which software part's version is read.
		/// </summary>
		Task<ControlVersion> GetVersionAsync(SoftwareVersion versionKind = SoftwareVersion.CONTROL_UNIT);
		Task<DateTime> GetDeviceTimeAsync();
		Task SetDeviceTimeAsync();
		Task<IReadOnlyList<IServiceErrorData>> GetServiceErrorsAsync();
		Task<string> GetDOPNumberAsync();
		Task SetDOPNumberAsync(string dopNumber);
		/// <summary>
		/// Null presumably means no maintenance has been recorded; the interface alone does not
		/// say.
		/// </summary>
		Task<DateTime?> GetLastMaintenanceTimeAsync();
		bool GetRequestsTime();
		/// <summary>
		/// Channels and actions are returned separately and may differ.
		/// </summary>
		IReadOnlyList<DeviceAction> GetGrantedChannels();
		IReadOnlyList<DeviceAction> GetGrantedActions();
		Engine GetDeviceEngineType();
		Product Product { get; }
		Task<IReadOnlyList<IServicePropertyHistory>> GetMenuHistoryAsync();

		Task<IReadOnlyList<IDailyRides>> GetDailyRidesAsync();

		Task<IReadOnlyList<IServiceMaintenanceData>> GetLatestMaintenanceTimesAsync();
		bool IsTeached();
		Task<string> GetSAPManufacturerNumber(SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT);
		Engine GetDeviceEngine();
	}
}
