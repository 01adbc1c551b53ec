/*
 * Wraps a real device explorer so that mock devices can pass through it. Ids and QR or token codes
 * that the device mocker recognises are answered with devices it creates. Everything else,
 * including scanning, settings and granted channels, goes to the wrapped explorer. The key chain
 * is wrapped the same way, in a MockingKeyChain around the inner explorer's key chain. Mock
 * devices are announced through NotifyDeviceFound, which reaches the same handlers that subscribed
 * to OnDeviceFound for real discoveries. Lost, discover-started and discover-finished events come
 * only from the wrapped explorer.
 */
using System;
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Keys;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Config;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;

public class MockingDeviceExplorer : IDeviceExplorer
{
	/// <summary>
	/// Codes grouped by device model and by a named behaviour, such as best case, never connecting,
	/// rarely connecting or failing a learning trip; every value starts with "mock:", matching
	/// MockCodeIdentifier.
	/// </summary>
	public static class MockCodePrefix
	{
		public const string BestCaseSupraMatic4 = "mock:supramatic:bestcase";

		public const string BestCaseSupraMatic4V2 = "mock:supramatic4v2:bestcase";

		public const string BestCaseSupraMatic4Renesas = "mock:supramatic4Renesas:bestcase";

		public const string BestCaseRollMatic2 = "mock:rollmatic2:bestcase";

		public const string BestCaseSilentDrive2 = "mock:silentdrive2:bestcase";

		public const string BestCaseHets24Ble = "mock:weltario:bestcase";

		public const string NeverConnectingHets24Ble = "mock:weltario:neverconnecting";

		public const string NeverConnectingSupraMatic4 = "mock:supramatic:neverconnecting";

		public const string NeverConnectingSupraMatic4V2 = "mock:supramatic4v2:neverconnecting";

		public const string NeverConnectingRollMatic2 = "mock:rollmatic2:neverconnecting";

		public const string RarelyConnectingSupraMatic4V2 = "mock:supramatic4v2:rarelyconnecting";

		public const string RarelyConnectingHets24Ble = "mock:weltario:rarelyconnecting";

		public const string RarelyConnectingSupraMatic4 = "mock:supramatic:rarelyconnecting";

		public const string RarelyConnectingRollMatic2 = "mock:rollmatic2:rarelyconnecting";

		public const string BestCaseWa500Fu = "mock:wa500fu:bestcase";

		public const string NeverConnectingWa500Fu = "mock:wa500fu:neverconnecting";

		public const string RarelyConnectingWa500Fu = "mock:wa500fu:rarelyconnecting";

		public const string TeachedBestCaseWa500Fu = "mock:wa500fu:bestcase:teached";

		public const string FailsLearningTripWa500Fu = "mock:wa500fu:failsLearningTrip";

		public const string DisconnectingWa500Fu = "mock:wa500fu:disconnecting:unteached";

		public const string TeachedDisconnectingWa500Fu = "mock:wa500fu:disconnecting:teached";

		public const string TeachedFailsLearningTripWa500Fu = "mock:wa500fu:failsLearningTrip:teached";

		public const string FutureReleaseWa500Fu = "mock:wa500fu:futureRelease:teached";

		public const string Release00Buwa500Fu = "mock:wa500fu:00.bu:teached";

		public const string BestCaseControl545Wa500Fu = "mock:control545:wa500fu:bestcase";

		public const string FailsRetrievingErrorsOnceWa500Fu = "mock:wa500fu:failsRetrievingErrors:teached";
	}

	public const string MockCodeIdentifier = "mock";

	private readonly IDeviceExplorer _deviceExplorer;

	public IDeviceMocker Mocker { get; }

	public IKeyChain KeyChain { get; }

	private event EventHandler<DeviceEventArgs> InternalOnDeviceFound;

	/// <summary>
	/// Chains to the two-argument constructor with a new DeviceMocker, so callers that pass no
	/// mocker still get one.
	/// </summary>
	public MockingDeviceExplorer(IDeviceExplorer deviceExplorer)
		: this(deviceExplorer, new DeviceMocker())
	{
		Guard.NotNull(deviceExplorer, "deviceExplorer");
		_deviceExplorer = deviceExplorer;
		KeyChain = new MockingKeyChain(_deviceExplorer.KeyChain);
	}

	/// <summary>
	/// Mocker is stored as given, and DeviceById, IsMock and the code-scan methods all call it, so
	/// it must be non-null before they run.
	/// </summary>
	public MockingDeviceExplorer(IDeviceExplorer deviceExplorer, IDeviceMocker deviceMocker)
	{
		Guard.NotNull(deviceExplorer, "deviceExplorer");
		_deviceExplorer = deviceExplorer;
		KeyChain = new MockingKeyChain(_deviceExplorer.KeyChain);
		KeyChain = new MockingKeyChain(deviceExplorer.KeyChain);
		Mocker = deviceMocker;
	}

	/// <summary>
	/// The mocker decides first, so a mock id never reaches the wrapped explorer; the created
	/// device receives this wrapper as its explorer.
	/// </summary>
	public IDevice DeviceById(Guid id)
	{
		if (Mocker.IsMock(id))
		{
			return Mocker.CreateDevice(this, id);
		}
		return _deviceExplorer.DeviceById(id);
	}

	/// <summary>
	/// Same split as DeviceById, but keyed on the scanned code instead of an id.
	/// </summary>
	public IDevice GetDeviceFromCodeScanWithoutNewBLEScan(string qrCode)
	{
		if (Mocker.IsMockTokenCode(qrCode))
		{
			return Mocker.CreateDeviceFromTokenCode(this, qrCode);
		}
		return _deviceExplorer.GetDeviceFromCodeScanWithoutNewBLEScan(qrCode);
	}

	public bool IsMock(IDevice device)
	{
		Guard.NotNull(device, "device");
		return IsMock(device.DeviceId);
	}

	public bool IsMock(Guid deviceId)
	{
		return Mocker.IsMock(deviceId);
	}

	/// <summary>
	/// Raises only the internal event, so mock devices reach OnDeviceFound subscribers without
	/// passing through the wrapped explorer; with no subscribers nothing happens.
	/// </summary>
	public void NotifyDeviceFound(IDevice device)
	{
		this.InternalOnDeviceFound?.Invoke(this, new DeviceEventArgs(device));
	}

	public DeviceExplorerSettings Settings => _deviceExplorer.Settings;

	/// <summary>
	/// Each handler is attached to both the wrapped explorer and the internal event, so one
	/// subscription hears both real and mock discoveries; removal must detach from both to keep the
	/// two lists in step.
	/// </summary>
	public event EventHandler<DeviceEventArgs> OnDeviceFound
	{
		add
		{
			_deviceExplorer.OnDeviceFound += value;
			this.InternalOnDeviceFound += value;
		}
		remove
		{
			_deviceExplorer.OnDeviceFound -= value;
			this.InternalOnDeviceFound -= value;
		}
	}

	public event EventHandler<DeviceEventArgs> OnDeviceLost
	{
		add
		{
			_deviceExplorer.OnDeviceLost += value;
		}
		remove
		{
			_deviceExplorer.OnDeviceLost -= value;
		}
	}

	public event EventHandler OnDiscoverStarted
	{
		add
		{
			_deviceExplorer.OnDiscoverStarted += value;
		}
		remove
		{
			_deviceExplorer.OnDiscoverStarted -= value;
		}
	}

	public event EventHandler OnDiscoverFinished
	{
		add
		{
			_deviceExplorer.OnDiscoverFinished += value;
		}
		remove
		{
			_deviceExplorer.OnDiscoverFinished -= value;
		}
	}

	/// <summary>
	/// Uses the same mock check as GetDeviceFromCodeScanWithoutNewBLEScan, so a code is routed the
	/// same way whether the caller asks for the id or for the device.
	/// </summary>
	public Guid CreateDeviceIdFromQrCode(string qrCode)
	{
		if (Mocker.IsMockTokenCode(qrCode))
		{
			return Mocker.CreateDeviceIdFromTokenCode(qrCode);
		}
		return _deviceExplorer.CreateDeviceIdFromQrCode(qrCode);
	}

	/// <summary>
	/// Passed through even for mock devices; the mocker is not consulted here or in scanning.
	/// </summary>
	public List<DeviceAction> GrantedChannelsForDeviceId(SerialNumber serialNumber)
	{
		return _deviceExplorer.GrantedChannelsForDeviceId(serialNumber);
	}

	public void StartScanning()
	{
		_deviceExplorer.StartScanning();
	}

	public void StopScanning()
	{
		_deviceExplorer.StopScanning();
	}
}
