using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.Bluetooth;
using System;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError
{
    /// <summary>
    /// Chooses the concrete error record by device class: HCP3 gets IndustrieServiceErrorData,
    /// every other class gets ServiceErrorData.
    /// </summary>
    public static class ServiceErrorDataFactory
    {
        /// <summary>
        /// Create a ServiceErrorData entry for OATS and HCP3 devices
        /// </summary>
        /// <param name="serviceErrorStorage">information according to service error data in storage</param>
        /// <param name="productClass">the device to which the error data belongs</param>
        /// <param name="productID">the device to which the error data belongs</param>
        /// <returns>ServiceErrorData enty with the information under point 2.64 StörSpeicherlesen.</returns>
        public static IServiceErrorData CreateServiceErrorData(ServiceErrorStorage serviceErrorStorage, byte productClass, byte productID)
        {
            // Whether the time stamp is read in last-month form depends on both class and product
            // id, so it is decided before the record is built.
            bool isLastMonthError = TimeStampVersionValidator.IsTimeStampWithLastMonthError(productClass, productID);

            if (productClass == DeviceClassConstants.INDUSTRIE_CLASS)
            {
                return new IndustrieServiceErrorData(serviceErrorStorage, productClass, isLastMonthError);
            }
            else
            {
                return new ServiceErrorData(serviceErrorStorage, productClass, isLastMonthError);
            }
        }

        /// <summary>
        /// Unlike the overload above, this one converts the time stamp without the daylight saving
        /// adjustment in CreateTimeStamp.
        /// </summary>
        public static IServiceErrorData CreateServiceErrorData(ServiceErrorStorage serviceErrorStorage, ServiceErrorCategory errorCategory, bool isLastMonthError, byte productclass)
        {
            if(productclass == DeviceClassConstants.INDUSTRIE_CLASS)
            {
                return new IndustrieServiceErrorData(serviceErrorStorage, errorCategory, TorvitecDateTime.FromTorvitecTimeStamp(serviceErrorStorage.TimeStamp, isLastMonthError));
            }
            return new ServiceErrorData(serviceErrorStorage, errorCategory, TorvitecDateTime.FromTorvitecTimeStamp(serviceErrorStorage.TimeStamp, isLastMonthError));
        }

        /// <summary>
        /// Takes an already converted time stamp, so no conversion or daylight saving adjustment
        /// happens here.
        /// </summary>
        public static IServiceErrorData CreateServiceErrorData(ServiceErrorStorage serviceErrorStorage, ServiceErrorCategory errorCategory, DateTime timeStamp, byte productClass)
        {
            if (productClass == DeviceClassConstants.INDUSTRIE_CLASS)
            {
                return new IndustrieServiceErrorData(serviceErrorStorage, errorCategory, timeStamp);
            }
            return new ServiceErrorData(serviceErrorStorage, errorCategory, timeStamp);
        }
    }
}
