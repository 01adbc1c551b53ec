/*
 * Payload for one executed channel, sent on its own by SendExecutedChannelAsync as an
 * "ExecutedChannel" event. Besides the IOperatorEventProperties identity fields it carries channel
 * details. ExecutionTime is a plain long whose unit is left to the caller.
 */
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api.App
{
    public class ExecutedChannelEventProperties : EventProperties, IOperatorEventProperties
    {
        public string SerialNumber { get; set; }
        public ProductType Type { get; set; }
        public string DeviceClass { get; set; }
        public DeviceClassType DeviceClassType { get; set; }
        public string ChannelName { get; set; }
        public uint Channel { get; set; }
        public string Category { get; set; }
        public uint Priority { get; set; }
        public string ExecutionSource { get; set; }
        public long ExecutionTime { get; set; }

        public ExecutedChannelEventProperties()
        {
        }
    }
}
