using SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService.Products;
using System;
using UTIL.Bluetooth;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Repräsentiert den BlueControl-Dienst eines Bluetooth Smart Devices
    /// aus BLS-Perspektive.
    /// </summary>
    public sealed class BlueControlAvertisementService : BlueConnectAdvertisementService
    {
        /// <summary>
        /// Die ueber Bluetooth zu erwartende Länge
        /// der allgemeine Daten für BlueControl.
        /// </summary>
        private const byte DATA_LENGTH = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Daten des Bluetooth BlueControl-Diensts</param>
        /// <param name="productType">Produkttyp des Devices</param>
        internal BlueControlAvertisementService(byte[] data, ProductType productType)
            : base(data, productType)
        {
            _blueConnectType = BlueConnectType.BlueControl;
            // The admin flag is read before the product object is built; both need a non-empty
            // array.
            ParseData(data);
            _serviceProduct = CreateProduct(data, ProductType);
        }

        /// <summary>
        /// Create the data-structure depending on the productclass
        /// </summary>
        /// <param name="data">input-data</param>
        /// <param name="productType">current productType: Econ Drives, OATS, HSERIES</param>
        /// <returns></returns>
        private ServiceProduct CreateProduct(byte[] data, ProductType productType)
        {
            // The product receives a copy, so changes to its Data do not touch the service's
            // array.
            byte[] serviceData = new byte[data.Length];
            Buffer.BlockCopy(data, 0, serviceData, 0, serviceData.Length);

            switch (productType)
            {
                case ProductType.ST560:
                    return new ST560BlueControlAdvertisementService(DeviceClassConstants.INDUSTRIE_CLASS, serviceData);
                case ProductType.ST560_DOCK_LEVELLER:
                    return new ST560DockLevellerBlueControlAdvertisementService(DeviceClassConstants.INDUSTRIE_CLASS, serviceData);
                // ST545 has no own product class and falls through to the ST560 parser, as do
                // unknown types.
                case ProductType.ST545:
                    break;
                default:
                    return new ST560BlueControlAdvertisementService(DeviceClassConstants.INDUSTRIE_CLASS, serviceData);
            }
            return new ST560BlueControlAdvertisementService(DeviceClassConstants.INDUSTRIE_CLASS, serviceData);
        }

        /// <summary>
        /// Parst die Werbedaten des Bluetooth BlueControl-Diensts
        /// </summary>
        /// <param name="data">Werbedaten des Bluetooth BlueControl-Diensts</param>
        protected override void ParseData(byte[] data)
        {
            base.ParseData(data);

            byte temp = data[Position];
            _adminTeached = DeviceData.GetBitFromByte(temp, 4);
        }

        /// <summary>
        /// Gibt die einzelnen Eigenschaften der Daten als Text zurück.
        /// </summary>
        /// <returns>Die Eigenschaften der Datenelemente als String</returns>
        public override string ToString()
        {
            return ",\nBlueControlActive = \"true\", " + ServiceProduct;
        }
    }
}
