using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System;
using UTIL.Bluetooth;
using UTIL.Extensions;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError
{
    /// <summary>
    /// Repräsentiert ein StörLeInfo-Datensatz.
    /// </summary>
    public class ServiceErrorData : IServiceErrorData
    {
        private readonly byte _mainGroup;

        private readonly byte _subGroup;

        private readonly byte _priority;

        private readonly ServiceErrorCategory _errorCategory;

        private readonly DateTime _timeStamp;

        /// <summary>
        /// Constructor to create creation depending on the products
        /// </summary>
        /// <param name="serviceErrorStorage"></param>
        /// <param name="errorCategory"></param>
        /// <param name="timeStamp"></param>
        protected internal ServiceErrorData(ServiceErrorStorage serviceErrorStorage, ServiceErrorCategory errorCategory, DateTime timeStamp, bool isLastMonthError = false)
        {
            _mainGroup = serviceErrorStorage.MainGroupError;
            _subGroup = serviceErrorStorage.SubGroupError;
            _errorCategory = errorCategory;
            _timeStamp = timeStamp;
            // The stored priority is zero-based; the public value is one higher, so stored 0 is
            // reported as 1 and stored 255 wraps to 0 in the byte cast.
            _priority = (byte)(serviceErrorStorage.Priority + 1);
        }

        /// <summary>
        /// Constructor to create creation depending on the products
        /// </summary>
        /// <param name="serviceErrorStorage"></param>
        /// <param name="productClass"></param>
        /// <param name="isLastMonthError"></param>
        protected internal ServiceErrorData(ServiceErrorStorage serviceErrorStorage, byte productClass, bool isLastMonthError = false) : this(serviceErrorStorage, GetErrorCategory(serviceErrorStorage.ErrorCategory), TorvitecDateTime.FromTorvitecTimeStamp(serviceErrorStorage.TimeStamp, isLastMonthError))
        {
            // Overwrites the timestamp set by the chained constructor with the virtual
            // CreateTimeStamp result, so subclasses can adjust it; the other constructor keeps the
            // raw converted value.
            _timeStamp = CreateTimeStamp(serviceErrorStorage.TimeStamp, isLastMonthError);
        }

        /// <summary>
        /// Converts the device time stamp and adds one hour when the result falls in daylight
        /// saving time by the local time zone rules of the host running this code.
        /// </summary>
        protected virtual DateTime CreateTimeStamp(uint timeStamp, bool isLastMonthError = false)
        {
            DateTime timestamp = TorvitecDateTime.FromTorvitecTimeStamp(timeStamp, isLastMonthError);

            if (timestamp.IsDaylightSavingTime())
            {
                timestamp = timestamp.AddHours(1);
            }
            return timestamp;
        }

        /// <summary>
        /// Maps the raw category byte to the enum; only 0, 2, 4, 8 and 255 are recognised, and
        /// every other value, including combined bits such as 6, becomes UNDEFINED.
        /// </summary>
        private static ServiceErrorCategory GetErrorCategory(byte errorCategory)
        {
            switch (errorCategory)
            {
                case 0:
                    return ServiceErrorCategory.UNDEFINED;
                case 2:
                    return ServiceErrorCategory.RUN_CONTROL;
                case 4:
                    return ServiceErrorCategory.FLOW_CONTROL;
                case 8:
                    return ServiceErrorCategory.COMMUNICATION;
                case 255:
                    return ServiceErrorCategory.ALL;
                default:
                    return ServiceErrorCategory.UNDEFINED;
            }
        }

        /// <summary>
        /// Die HauptErrorCategory des Fehlers.
        /// </summary>
        public byte MainGroup
        {
            get
            {
                return _mainGroup;
            }
        }

        /// <summary>
        /// Die NebenErrorCategory des Fehlers.
        /// </summary>
        public byte SubGroup
        {
            get
            {
                return _subGroup;
            }
        }

        /// <summary>
        /// Der Zeitpunkt des Auftretens des Fehlers.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return _timeStamp;
            }
        }

        /// <summary>
        /// Category of the service error that occurred
        /// </summary>
        public ServiceErrorCategory ErrorType
        {
            get
            {
                return _errorCategory;
            }
        }

        /// <summary>
        /// Priority of the error that has occoured
        /// </summary>
        public byte Priority
        {
            get
            {
                return _priority;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Example output: "<time>: <category description> 3.12 Prio:2", with main and sub
            // group joined by a dot.
            return String.Format("{0}: {1} {2}.{3} Prio:{4}", Timestamp.ToString("G"), ErrorType.GetDescription(), MainGroup, SubGroup,_priority);
        }
    }
}
