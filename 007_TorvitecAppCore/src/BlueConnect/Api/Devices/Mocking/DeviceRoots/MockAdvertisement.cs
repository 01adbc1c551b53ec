using UTIL.Bluetooth;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// The advertisement of a simulated device: the same default content as a plain mock device,
    /// with the product class and id that tell which kind of device it is.
    /// </summary>
    internal static class MockAdvertisement
    {
        public static byte[] For(byte productClass, byte productId)
        {
            var advertisement = new byte[20];
            for (int i = 0; i < advertisement.Length; i++)
            {
                advertisement[i] = 0xFF;
            }

            advertisement[2] = productId;
            advertisement[3] = productClass;
            return advertisement;
        }

        public static byte[] Residential(byte productId) => For(DeviceClassConstants.NORM_CLASS, productId);

        public static byte[] Industrial(byte productId) => For(DeviceClassConstants.INDUSTRIE_CLASS, productId);
    }
}
