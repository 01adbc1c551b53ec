namespace Torvitec.BleApp.Core.DataAnalysis.Data
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using Torvitec.App.Core.Interfaces;
    using SAL.BlueConnect.API.Devices;

    /// <summary>
    /// The app usage might be helpful in the future for clustering related to used device triggers.
    /// </summary>
    public class AppUsage
    {
        /// <summary>
        /// Never replaced after construction; callers add to this same list instance.
        /// </summary>
        private List<ApplianceInfo> _applianceInformation;
        private object _lockingObject;

        /// <summary>
        /// Gets the amount of triggered device actions per appliance.
        /// </summary>
        [JsonPropertyName("Appliances")]
        public List<ApplianceInfo> ApplianceInformation
        {
            get
            {
                // The lock covers only fetching the reference. Adding to or enumerating the
                // returned list is not synchronized by it.
                lock (_lockingObject)
                {
                    return _applianceInformation;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppUsage"/> class.
        /// </summary>
        public AppUsage()
        {
            // Created before the list, because the getter locks on it.
            _lockingObject = new object();
            _applianceInformation = new List<ApplianceInfo>();
        }
    }

    /// <summary>
    /// Contains appliance information on that it saves the amount of triggered actions. (Not methods)
    /// </summary>
    public struct ApplianceInfo
    {
        /// <summary>
        /// The appliance
        /// </summary>
        public IAppliance Appliance { get; set; }

        /// <summary>
        /// The execution counts of the triggered device actions.
        /// </summary>
        public List<ExecutionCounts> ExecutionCounts { get; set; }
    }

    /// <summary>
    /// Contains device action information and the executed count of this action.
    /// </summary>
    public struct ExecutionCounts
    {
        /// <summary>
        /// The device action
        /// </summary>
        public DeviceAction Action { get; set; }

        /// <summary>
        /// The number of how many times this device action has been executed.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionCounts"/> struct.
        /// </summary>
        /// <param name="deviceAction">The device action.</param>
        /// <param name="count">The count of how many times the action has been executed.</param>
        public ExecutionCounts(DeviceAction deviceAction, int count)
        {
	        // ExecutionCounts is a struct, so a list holds copies. Changing Count on an element
	        // read from the list does not update the stored entry; replace the element instead.
	        Action = deviceAction;
	        Count = count;
        }
    }
}
