using System;
using System.Linq;
using System.Text;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Configuration for a mocked device.
    /// </summary>
    public class DeviceMockConfiguration
    {
        /// <summary>
        /// Takes the explorer and the generated id and builds the device, including any wrappers.
        /// </summary>
        private readonly Func<MockingDeviceExplorer, Guid, IDevice> _deviceFactory;

        public DeviceMockConfiguration(string codePrefix, int deviceIdPostfix, Func<MockingDeviceExplorer, Guid, IDevice> deviceFactory)
        {
            Guard.NotNull(codePrefix, nameof(codePrefix));
            Guard.NotNull(deviceFactory, nameof(deviceFactory));

            CodePrefix = codePrefix;
            DeviceIdPostfix = deviceIdPostfix;
            _deviceFactory = deviceFactory;
        }

        /// <summary>
        /// Gets the qr code prefix.
        /// </summary>
        public string CodePrefix { get; }

        /// <summary>
        /// Gets the device id postfix
        /// </summary>
        public int DeviceIdPostfix { get; }

        /// <summary>
        /// Creates a device instance.
        /// </summary>
        /// <param name="explorer">The explorer.</param>
        /// <param name="id">The device id.</param>
        public IDevice CreateDevice(MockingDeviceExplorer explorer, Guid id)
        {
            return _deviceFactory(explorer, id);
        }

        /// <summary>
        /// Creates a device id.
        /// </summary>
        public Guid CreateDeviceId()
        {
            // Clears the last half of the GUID, 8 of its 16 bytes, so apart from the postfix the
            // low bytes are always zero.
            const int uuidByteCount = 16;

            var deviceGuid = Guid.NewGuid().ToByteArray();

            for (int i = 0; i < uuidByteCount / 2; i++)
            {
                deviceGuid[deviceGuid.Length - i - 1] = (byte) 0x00;
            }

            // BitConverter follows the machine's byte order, which is little-endian on the usual
            // platforms, so postfix 3 gives bytes 03 00 00 00.
            var deviceGuidLowerByteParts = BitConverter.GetBytes(DeviceIdPostfix);
            for (int i = 0; i < deviceGuidLowerByteParts.Length; i++)
            {
                // Stored in reverse, so the last four GUID bytes become 00 00 00 03 for postfix 3:
                // the postfix reads big-endian at the end of the array.
                deviceGuid[deviceGuid.Length - i - 1] = deviceGuidLowerByteParts[i];
            }

            return new Guid(deviceGuid);
        }

        /// <summary>
        /// Checks if the given code begins with this mock configuration's code prefix.
        /// </summary>
        /// <param name="code">The qr code.</param>
        public bool EqualQrCodePrefix(string code)
        {
            Guard.NotNull(code, nameof(code));
            return code.StartsWith(CodePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks if the given guid ends with this mock configuration's device id postfix.
        /// </summary>
        /// <param name="id">The device id.</param>
        public bool EqualDeviceIdPostfix(Guid id)
        {
            // LiteDB writes guids in little endian byte order: http://www.litedb.org/api/bson_specs
            var guidByteArray = id.ToByteArray();
            var deviceIdPostfixArray = BitConverter.GetBytes(DeviceIdPostfix);

            // Turns the last four bytes back around before comparing, undoing the reversal in
            // CreateDeviceId; the random first half of the id is not looked at.
            return guidByteArray.Skip(guidByteArray.Length - 4).Reverse().SequenceEqual(deviceIdPostfixArray);
        }
    }
}
