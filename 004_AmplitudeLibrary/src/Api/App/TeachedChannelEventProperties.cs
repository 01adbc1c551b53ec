/*
 * Payload for one Teached channel that adds channel, category, priority and IsEnabled to the
 * operator identity fields. SendTeachedChannelAsync makes one "TeachedChannel" event per list item
 * and tracks them all in one call.
 */
using System;
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api.App
{
    public class TeachedChannelEventProperties : EventProperties, IOperatorEventProperties
    {
        public string SerialNumber { get; set; }
        public ProductType Type { get; set; }
        public string DeviceClass { get; set; }
        public DeviceClassType DeviceClassType { get; set; }
        public uint Channel { get; set; }
        public string Category { get; set; }
        public uint Priority { get; set; }
        public bool IsEnabled { get; set; }

        public TeachedChannelEventProperties()
        {
        }
    }
}
