/*
 * Wraps a real key chain so that key registration and blocking for mock devices are simulated
 * locally, while the remaining operations go straight to the wrapped key chain. A device counts as
 * mock when it implements IMockDevice. For such a device a random root key is built and stored in
 * the wrapped key chain. Key-created and key-blocked notifications are raised on this wrapper's
 * own events, which share subscribers with the wrapped key chain's events through combined add and
 * remove accessors.
 */
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Config;
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;

public class MockingKeyChain : IKeyChain
{
	/// <summary>
	/// Runs the key-created notification for mock devices in RegisterRoot; RegisterDerivedRoot and
	/// BlockKey do not use it.
	/// </summary>
	public Configuration.DelayedExecution Delayed { get; } = new Configuration.DelayedExecution();


	private readonly IKeyChain _keyChain;

	private event EventHandler<KeyStateChangedEventArgs> InternalOnKeyBlocked;

	private event EventHandler<KeyStateChangedEventArgs> InternalOnKeyCreated;

	public MockingKeyChain(IKeyChain keyChain)
	{
		Guard.NotNull(keyChain, "keyChain");
		_keyChain = keyChain;
	}

	/// <summary>
	/// For mock devices the unlock root key is ignored and a fresh root key with id 2 is stored
	/// directly; no event is raised and an already completed task is returned.
	/// </summary>
	public Task RegisterDerivedRoot(IDevice device, RootAccessKey unlockRootKey)
	{
		if (device is IMockDevice)
		{
			RootKey key = CreateMockRootKeyForDevice(device, 2);
			_keyChain.AddKeyForDevice(device, key);
			return Task.CompletedTask;
		}
		return _keyChain.RegisterDerivedRoot(device, unlockRootKey);
	}

	/// <summary>
	/// The mock path stores a new root key with id 1 and records an empty public registration key
	/// for the device. It then passes the OnKeyCreated notification to Delayed.Execute instead of
	/// raising it inline. Only handlers on the internal event receive it.
	/// </summary>
	public void RegisterRoot(IDevice device)
	{
		if (device is IMockDevice)
		{
			RootKey rootKeyForDevice = CreateMockRootKeyForDevice(device);
			_keyChain.AddKeyForDevice(device, rootKeyForDevice);
			_keyChain.AddPublicRegistrationKey(device.DeviceId, string.Empty);
			Delayed.Execute(delegate
			{
				this.InternalOnKeyCreated?.Invoke(this, new KeyStateChangedEventArgs(new List<AuthenticationKey>
				{
					rootKeyForDevice
				}, device.DeviceId));
			});
		}
		else
		{
			_keyChain.RegisterRoot(device);
		}
	}

	/// <summary>
	/// Takes a random GUID and overwrites its last two bytes, at indexes 14 and 15, with rootKeyId
	/// in BitConverter byte order. For rootKeyId 2 on a little-endian machine that gives 0x02 then
	/// 0x00, and the other 14 bytes stay random. The key carries the device id, the current local
	/// time, an empty byte array and the same rootKeyId.
	/// </summary>
	private static RootKey CreateMockRootKeyForDevice(IDevice device, ushort rootKeyId = 1)
	{
		byte[] array = Guid.NewGuid().ToByteArray();
		byte[] bytes = BitConverter.GetBytes(rootKeyId);
		for (int i = 0; i < 2; i++)
		{
			array[14 + i] = bytes[i];
		}
		return new RootKey(new KeyInfo
		{
			Device = device.DeviceId
		}, new Guid(array), DateTime.Now, Array.Empty<byte>(), rootKeyId);
	}

	public IDevice LastTeachedDevice => _keyChain.LastTeachedDevice;

	/// <summary>
	/// Subscribing attaches the handler both to the internal event, which BlockKey fires for mock
	/// devices, and to the wrapped key chain's event; OnKeyCreated follows the same pattern.
	/// </summary>
	public event EventHandler<KeyStateChangedEventArgs> OnKeyBlocked
	{
		add
		{
			this.InternalOnKeyBlocked += value;
			_keyChain.OnKeyBlocked += value;
		}
		remove
		{
			this.InternalOnKeyBlocked -= value;
			_keyChain.OnKeyBlocked -= value;
		}
	}

	public event EventHandler<KeyStateChangedEventArgs> OnKeyCreated
	{
		add
		{
			this.InternalOnKeyCreated += value;
			_keyChain.OnKeyCreated += value;
		}
		remove
		{
			this.InternalOnKeyCreated -= value;
			_keyChain.OnKeyCreated -= value;
		}
	}

	/// <summary>
	/// This event and the ones after it come only from the wrapped key chain; nothing here raises
	/// them for mock devices.
	/// </summary>
	public event EventHandler<KeyChainErrorEventArgs> OnErrorOccured
	{
		add
		{
			_keyChain.OnErrorOccured += value;
		}
		remove
		{
			_keyChain.OnErrorOccured -= value;
		}
	}

	public event Action<Guid, ISet<Guid>> OnKeyRemoved
	{
		add
		{
			_keyChain.OnKeyRemoved += value;
		}
		remove
		{
			_keyChain.OnKeyRemoved -= value;
		}
	}

	public event EventHandler<string> LogListChanged
	{
		add
		{
			_keyChain.LogListChanged += value;
		}
		remove
		{
			_keyChain.LogListChanged -= value;
		}
	}

	/// <summary>
	/// From here on, members other than BlockKey forward unchanged to the wrapped key chain without
	/// any mock check. For a mock device they act on whatever the wrapped key chain holds, such as
	/// the root keys stored by the registration methods above.
	/// </summary>
	public void AddAccessCode(string accessToken, Guid deviceID)
	{
		_keyChain.AddAccessCode(accessToken, deviceID);
	}

	public bool AddKeyForDevice(IDevice device, AuthenticationKey key)
	{
		return _keyChain.AddKeyForDevice(device, key);
	}

	public void AddPublicRegistrationKey(Guid deviceID, string registrationKey)
	{
		_keyChain.AddPublicRegistrationKey(deviceID, registrationKey);
	}

	public void AddRegisterKey(Guid deviceID, string registerKey)
	{
		_keyChain.AddRegisterKey(deviceID, registerKey);
	}

	/// <summary>
	/// For mock devices the key is only reported as blocked, synchronously, on the internal event;
	/// the wrapped key chain's BlockKey is not called.
	/// </summary>
	public void BlockKey(IDevice device, AuthenticationKey key)
	{
		if (device is IMockDevice)
		{
			this.InternalOnKeyBlocked?.Invoke(this, new KeyStateChangedEventArgs(new List<AuthenticationKey> { key }, device.DeviceId));
		}
		else
		{
			_keyChain.BlockKey(device, key);
		}
	}

	public Task<AuthenticationKey> CreateOneTimeKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
	{
		return _keyChain.CreateOneTimeKey(deviceID, rootId, validFrom, validUntil);
	}

	public RootAccessKey CreateRootAccessKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
	{
		return _keyChain.CreateRootAccessKey(deviceID, rootId, validFrom, validUntil);
	}

	public Task<AuthenticationKey> CreateUserKey(Guid deviceID, ushort rootId, DateTime validFrom, DateTime validUntil)
	{
		return _keyChain.CreateUserKey(deviceID, rootId, validFrom, validUntil);
	}

	public void DeleteKeyById(Guid Id, Guid deviceID)
	{
		_keyChain.DeleteKeyById(Id, deviceID);
	}

	public Task<string> ExchangeKey(Guid deviceID, string deviceName, AuthenticationKey key, IConfig serverConfiguration)
	{
		return _keyChain.ExchangeKey(deviceID, deviceName, key, serverConfiguration);
	}

	public Task<string> ExchangeRootAccessKey(Guid deviceID, string deviceName, IConfig serverConfiguration, DateTime validFrom, DateTime validUntil)
	{
		return _keyChain.ExchangeRootAccessKey(deviceID, deviceName, serverConfiguration, validFrom, validUntil);
	}

	public DeviceExchange ExportDevice(Guid deviceID)
	{
		return _keyChain.ExportDevice(deviceID);
	}

	public Task<string> ExportKey(Guid deviceID, string deviceName, AuthenticationKey key)
	{
		return _keyChain.ExportKey(deviceID, deviceName, key);
	}

	public Task<string> ExportKeyChain()
	{
		return _keyChain.ExportKeyChain();
	}

	public Task<string> ExportKeysForDevice(Guid deviceID, string deviceName, params AuthenticationKey[] keys)
	{
		return _keyChain.ExportKeysForDevice(deviceID, deviceName, keys);
	}

	/// <summary>
	/// Two ImportKeys overloads, one taking a serialized string and returning a task, one taking an
	/// exchange object; both pass straight through.
	/// </summary>
	public Task ImportKeys(string serializedKeys)
	{
		return _keyChain.ImportKeys(serializedKeys);
	}

	public void ImportKeys(KeyChainExchange keyChainExchange)
	{
		_keyChain.ImportKeys(keyChainExchange);
	}

	public AuthenticationKey KeyById(Guid Id, Guid deviceID)
	{
		return _keyChain.KeyById(Id, deviceID);
	}

	public List<AuthenticationKey> KeysByDeviceID(Guid deviceId)
	{
		return _keyChain.KeysByDeviceID(deviceId);
	}

	public Task<KeyChainExchange> LoadKeyFromServer(string accessToken, IConfig serverConfiguration)
	{
		return _keyChain.LoadKeyFromServer(accessToken, serverConfiguration);
	}

	public AuthenticationKey MostPermittedKeyOfDevice(Guid deviceId)
	{
		return _keyChain.MostPermittedKeyOfDevice(deviceId);
	}

	public IList<AuthenticationKey> MostPermittedKeysOfDevice(Guid deviceId)
	{
		return _keyChain.MostPermittedKeysOfDevice(deviceId);
	}

	public Task<string> PutDataToServer(string serializedDataString, IConfig serverConfiguration)
	{
		return _keyChain.PutDataToServer(serializedDataString, serverConfiguration);
	}

	public AuthenticationKey RegistrationKeyForDevice(Guid deviceID)
	{
		return _keyChain.RegistrationKeyForDevice(deviceID);
	}

	public Task<int> UpdateKeysForDeviceWithDeviceId(IDevice device)
	{
		return _keyChain.UpdateKeysForDeviceWithDeviceId(device);
	}
}
