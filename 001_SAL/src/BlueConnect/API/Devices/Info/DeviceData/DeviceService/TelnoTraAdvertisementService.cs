using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products;
using System;
using UTIL.Bluetooth;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Repräsentiert den TelnoTra-Dienst eines Bluetooth Smart Devices
    /// aus BLS-Perspektive.
    /// </summary>
    public sealed class TelnoTraAdvertisementService : BlueConnectAdvertisementService
    {
        /// <summary>
        /// Die ueber Bluetooth zu erwartende Länge
        /// der allgemeine Daten für TelnoTra.
        /// </summary>
        private const byte DATA_LENGTH = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Daten des Bluetooth TelnoTra-Diensts</param>
        /// <param name="productType">Produkttyp des Devices</param>
        internal TelnoTraAdvertisementService(byte[] data, ProductType productType) : base(data, productType)
        {
            _blueConnectType = BlueConnectType.TelnoTra;
            ParseData(data);
            _serviceProduct = CreateProduct(data, ProductType);
        }

        private ServiceProduct CreateProduct(byte[] data, ProductType productType)
        {
            byte[] serviceData = new byte[data.Length];
            Buffer.BlockCopy(data, 0, serviceData, 0, serviceData.Length);

            switch (productType)
            {
                case ProductType.WELTARIO:
                    return new WeltarioTelnoTraAdvertisementService(DeviceClassConstants.WELTARIO_CLASS, serviceData);
                case ProductType.Supramatic_Serie_4:
                    return new SupramaticTelnoTraAdvertisementService(DeviceClassConstants.NORM_CLASS, serviceData);
                case ProductType.Rollmatic_2:
                    return new Rollmatic2TelnoTraAdvertisementService(DeviceClassConstants.NORM_CLASS, serviceData);
                case ProductType.ST560:
                    return new ST560TelnoTraAdvertisementService(DeviceClassConstants.INDUSTRIE_CLASS, serviceData);
            }
            // Unlisted types fall back to the WELTARIO parser, which receives the original array rather
            // than a copy.
            return new WeltarioTelnoTraAdvertisementService(DeviceClassConstants.WELTARIO_CLASS, data);
        }

        /// <summary>
        /// Gibt die einzelnen Eigenschaften der Daten als Text zurück.
        /// </summary>
        /// <returns>Die Eigenschaften der Datenelemente als String</returns>
        public override string ToString()
        {
            return ",\nTelnoTraActive = \"active\"" +
                ",\nAdminTeached=" + _adminTeached +
                ",\nAdminsCanBeTeached=" + _adminsCanBeTeached +
                "" + ServiceProduct;
        }

        /// <summary>
        /// Parst die Werbedaten des Bluetooth TelnoTra-Diensts
        /// </summary>
        /// <param name="data">Werbedaten des Bluetooth TelnoTra-Diensts</param>
        protected override void ParseData(byte[] data)
        {
            base.ParseData(data);

            byte temp = data[Position];
            _adminTeached = DeviceData.GetBitFromByte(temp, 4);
            // Bit 4 is the admin flag, bit 6 whether admins may be added; both come from the
            // status byte at position 0.
            _adminsCanBeTeached = DeviceData.GetBitFromByte(temp, 6);
        }


    }
}
