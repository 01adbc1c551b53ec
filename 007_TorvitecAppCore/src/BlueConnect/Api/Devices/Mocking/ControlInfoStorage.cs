using System;
using System.Collections.Generic;
using System.Linq;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError;
using ServiceError = SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Storage for control information.
    /// </summary>
    public class ControlInfoStorage
    {
        /// <summary>
        /// Keyed by service type, so setting the same type twice replaces the earlier value instead
        /// of adding a second entry.
        /// </summary>
        private readonly Dictionary<ServiceType, IServiceData> _serviceData = new Dictionary<ServiceType, IServiceData>();
        private readonly List<IServiceErrorData> _errors = new List<IServiceErrorData>();
        private readonly List<IDailyRides> _dailyRides = new List<IDailyRides>();
        private readonly List<IServiceMaintenanceData> _maintenanceData = new List<IServiceMaintenanceData>();
        private readonly List<IServicePropertyHistory> _menuHistory = new List<IServicePropertyHistory>();


        /// <summary>
        /// Sets the data for a given <see cref="ServiceType"/>.
        /// </summary>
        /// <param name="serviceType">The service type for which to set the data.</param>
        /// <param name="value">The raw value of the service data.</param>
        /// <param name="productClass">The product class of the data.</param>
        /// <param name="productId">The product id of the data.</param>
        public ControlInfoStorage SetServiceData(ServiceType serviceType, uint value, byte productClass = 0x03, byte productId = 0x00)
        {
            // Overwrites any value already stored for this service type; the fluent return lets
            // test setups chain several calls.
            _serviceData[serviceType] = EventFactory.CreateServiceData(serviceType, value, productClass, productId);
            return this;
        }

        /// <summary>
        /// Adds an error to the storage.
        /// </summary>
        /// <param name="mainGroup">The main group of the error.</param>
        /// <param name="subGroup">The sub group of the error.></param>
        /// <param name="errorCategory">The category of the error.</param>
        /// <param name="timeStamp">The timestamp of the error.</param>
        /// <param name="productClass">The product class of the error.</param>
        public ControlInfoStorage AddError(byte mainGroup, byte subGroup, ServiceErrorCategory errorCategory,
            DateTime timeStamp, byte productClass)
        {
            // Every error is stored with priority 0x02, whatever its category.
            _errors.Add(ServiceError.ServiceErrorDataFactory.CreateServiceErrorData(new ServiceErrorStorage
            {
                MainGroupError = mainGroup,
                SubGroupError = subGroup,
                Priority = 0x02
            }, errorCategory, timeStamp, productClass));
            return this;
        }

        /// <summary>
        /// Adds a warning to the storage.
        /// </summary>
        /// <param name="mainGroup">The main group of the warning.</param>
        /// <param name="subGroup">The sub group of the warning.></param>
        /// <param name="errorCategory">The category of the warning.</param>
        /// <param name="timeStamp">The timestamp of the warning.</param>
        /// <param name="productClass">The product class of the warning.</param>
        public ControlInfoStorage AddWarning(byte mainGroup, byte subGroup, ServiceErrorCategory errorCategory,
            DateTime timeStamp, byte productClass)
        {
            // Builds exactly the same entry as AddError, priority 0x02 included, and adds it to
            // the same list, so warnings and errors can only be told apart by the given category.
            _errors.Add(ServiceError.ServiceErrorDataFactory.CreateServiceErrorData(new ServiceErrorStorage
            {
                MainGroupError = mainGroup,
                SubGroupError = subGroup,
                Priority = 0x02
            }, errorCategory, timeStamp, productClass));
            return this;
        }

        /// <summary>
        /// Adds daily ride information.
        /// </summary>
        /// <param name="driveDirection">The drive direction of the ride.</param>
        /// <param name="timeStamp">The timestamp of the ride.</param>
        public ControlInfoStorage AddDailyRide(DriveDirection driveDirection, DateTime timeStamp)
        {
            // Rides are kept in call order; nothing sorts them by timestamp or removes duplicates.
            _dailyRides.Add(new ServiceDailyRides(driveDirection, timeStamp));
            return this;
        }

        /// <summary>
        /// Adds maintenance data.
        /// </summary>
        /// <param name="doorCycles">The number of door cycles.</param>
        /// <param name="timeStamp">The timestamp of the entry.</param>
        public ControlInfoStorage AddMaintenanceData(uint doorCycles, DateTime timeStamp)
        {
            _maintenanceData.Add(new ServiceMaintenanceData(doorCycles, timeStamp));
            return this;
        }

        /// <summary>
        /// Adds changes to the menu.
        /// </summary>
        /// <param name="menuGroupNumber">The menu group number of the property.</param>
        /// <param name="valueOld">The old value of the property.</param>
        /// <param name="valueNew">The new value of the property.</param>
        /// <param name="timestamp">The timestamp of the change.</param>
        public ControlInfoStorage AddMenuChange(byte menuGroupNumber, short valueOld, short valueNew, DateTime timestamp)
        {
            // Old and new values are stored as given, with no check that they differ.
            _menuHistory.Add(new ServicePropertyHistory(menuGroupNumber, valueOld, valueNew, timestamp));
            return this;
        }

        /// <summary>
        /// Gets the set values.
        /// </summary>
        public List<IServiceData> GetServiceData()
        {
            // Returns a new list, so changing it does not alter the storage; the order follows the
            // dictionary, not the order of the set calls.
            return _serviceData.Values.ToList();
        }

        /// <summary>
        /// Gets the set value for a given type.
        /// </summary>
        /// <param name="type">The type for which to retrieve the set value.</param>
        public IServiceData GetServiceData(ServiceType type)
        {
            // Throws KeyNotFoundException when no data was set for this type.
            return _serviceData[type];
        }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        public List<IServiceErrorData> Errors => _errors;

        /// <summary>
        /// Gets the daily rides.
        /// </summary>
        public List<IDailyRides> DailyRides => _dailyRides;

        /// <summary>
        /// Gets the maintenance data.
        /// </summary>
        public List<IServiceMaintenanceData> MaintenanceData => _maintenanceData;

        /// <summary>
        /// Gets the changes to the menu.
        /// </summary>
        public List<IServicePropertyHistory> MenuHistory => _menuHistory;
    }
}
