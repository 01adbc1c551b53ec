using System;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Tool for Transferring Advertisement Andaten
    /// from the complete Advertisement
    /// to an special Service 
    /// Base Constructor to have a neutral 
    /// data container working.
    /// </summary>
    public abstract class BlueConnectAdvertisementService
    {
        private byte[] _data;

        /// <summary>
        /// gibt die Daten zurück.
        /// Gibt die ueber Bluetooth gesendeten Daten zurück.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
            private set { _data = value; }
        }

        /// <summary>
        /// Gibt die Laenge der über Bluetooth gesendeten Daten zurück.
        /// </summary>
        public int Length
        {
            get
            {
                return _data.Length;
            }
        }

        protected BlueConnectType _blueConnectType;

        /// <summary>
        /// Gibt den Bluetooth Dienst zurück.
        /// Bluetooth Dienste ermöglichen den Zugriff auf verschiedene
        /// Funktionen und Daten eines Devices.
        /// </summary>
        public BlueConnectType Type
        {
            get
            {
                return _blueConnectType;
            }
        }

        /// <summary>
        /// Set once in the constructor and not changed afterwards.
        /// </summary>
        ProductType _productType;
        /// <summary>
        /// Gets the type of the product.
        /// </summary>
        /// <value>The type of the product.</value>
        public ProductType ProductType
        {
            get
            {
                return _productType;
            }
        }

        /// <summary>
        ///  Gibt den Endstate der Daten zurück.
        /// </summary>
        public ServiceProduct ServiceProduct
        {
            get
            {
                return _serviceProduct;
            }
        }

        /// <summary>
        /// Gibt an ob ein Adminpin hinterlegt ist.
        /// </summary>
        public bool AdminTeached
        {
            get
            {
                return _adminTeached;
            }
        }

        /// <summary>
        /// Gibt an ob Adminpins hinterlegt werden können.
        /// </summary>
        public bool AdminsCanBeTeached
        {
            get
            {
                return _adminsCanBeTeached;
            }
        }

        /// <summary>
        /// Both admin flags stay false unless a subclass parse sets them.
        /// </summary>
        protected bool _adminTeached = false;

        protected bool _adminsCanBeTeached = false;

        protected ServiceProduct _serviceProduct;

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        protected internal int Position
        {
            // Always zero in the shown code, so the service flags are read from the first byte,
            // the status byte.
            get
            {
                return _position;
            }
        }

        protected int _position;

        /// <summary>
        /// constructor presents basic stuff nothing here
        /// shows any function.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="productType"></param>
        internal BlueConnectAdvertisementService(byte[] data, ProductType productType)
        {
            // Stored as given; Length throws if data is null.
            Data = data;
            _productType = productType;
        }

        /// <summary>
        /// In this method the service specific data will be parsed,
        /// here only the position is reset.
        /// </summary>
        /// <param name="data"></param>
        protected virtual void ParseData(byte[] data)
        {
            // Subclasses call this first so that reads start at offset 0.
            _position = 0;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public abstract override string ToString();
    }
}
