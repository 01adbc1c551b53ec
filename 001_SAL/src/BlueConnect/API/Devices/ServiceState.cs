/*
 * Holds device data built from raw bytes by DeviceData.CreateDeviceData for the given DataType. It
 * reports whether the device wants its clock set, and can render the data as hex.
 */
using System;
using System.ComponentModel;
using SAL.BlueConnect.API.Devices.Info.DeviceData;

namespace SAL.BlueConnect.API.Devices
{
    public class ServiceState
    {
        private bool _requestsTime;
        private DeviceData _deviceData;

        public bool RequestsTime
        {
            // Reads ClockTimeSet through an as-cast, so it requires the data to be
            // BLEAdvertisementData.
            get { return !(_deviceData as BLEAdvertisementData).ClockTimeSet; }
            private set
            {
                if (value != _requestsTime)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(RequestsTime)));
                }

                _requestsTime = value;
            }
        }

        public DeviceData Data
        {
            get => _deviceData;
            private set
            {
                _deviceData = value;
                if (value != _deviceData)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(Data)));
                }
            }
        }

        /// <summary>
        /// Starts as an empty handler, so it can be invoked with no subscribers and no null check.
        /// </summary>
        public EventHandler<PropertyChangedEventArgs> OnPropertyChanged = (a, b)=>{};

        public ServiceState(byte[] data, DataType dataType)
        {
            // Assigns the field directly, so construction raises no property change.
            _deviceData = DeviceData.CreateDeviceData(data, dataType);
        }

        public string DataAsHexString()
        {
            if (Data == null)
            {
                return "";
            }
            return Data?.DataAsHexString();
        }

    }
}
