/*
 * Shapes a key chain for JSON exchange with Json.NET: a KeyChainExchange lists devices, each
 * DeviceExchange lists its keys, and each KeyExchange is a flat record of key data and validity
 * times. Lists start empty and grow through the Add methods.
 */
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SAL.BlueConnect.API.Devices.Config
{
    public class KeyChainExchange
    {
        public List<DeviceExchange> Devices { get; set; }

        public KeyChainExchange()
        {
            Devices = new List<DeviceExchange>();
        }

        public void AddDeviceExchange(DeviceExchange deviceExchange)
        {
            Devices.Add(deviceExchange);
        }

        /// <summary>
        /// One shared instance created with the type, starting with an empty Devices list.
        /// </summary>
        public static KeyChainExchange Empty = new KeyChainExchange();
    }

    public class DeviceExchange
    {
        /// <summary>
        /// The composite serial number is kept out of JSON; its four parts are written instead
        /// through the read-only properties below.
        /// </summary>
        [JsonIgnore]
        public SerialNumber SerialNumber { get; private set; }

        public string DeviceSerialNo => SerialNumber.DeviceSerialNo;
        public byte ProductClass => SerialNumber.ProductClass;
        public byte ProductId => SerialNumber.ProductID;
        public ulong SerialNo => SerialNumber.SerialNo;

        public string DeviceName { get; set; }
        public List<KeyExchange> Keys { get; set; }
        public Guid DeviceId { get; set; }

        /// <summary>
        /// With no parameterless constructor, Json.NET has to use this one, matching JSON names
        /// such as deviceSerialNo and serialNo to its parameters.
        /// </summary>
        public DeviceExchange(Guid deviceId, string deviceSerialNo, byte productClass, byte productId, ulong serialNo)
        {
            SerialNumber = new SerialNumber(deviceSerialNo, productClass, productId, serialNo);
            DeviceId = deviceId;
            Keys = new List<KeyExchange>();
        }

        public void AddKey(KeyExchange exchange)
        {
            Keys.Add(exchange);
        }
    }

    public class KeyExchange
    {

        public int KeyType { get; set; }
        public string KeyId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }
        public ushort RootId { get; set; }
        public byte UserId { get; set; }
        public ushort OTKId { get; set; }
        public byte[] KeyData { get; set; }
        public int KeyState { get; set; }
        public int? MaxOtkId { get; set; }
        public int? MaxUserId { get; set; }
    }
}
