/*
 * Gives appliance names and channel names their own types on a shared nonempty string base. Each
 * type is serialized by the NonemptyStringJsonConverter of its own type and overrides
 * NewInvalidStringException, so a rejected string surfaces as InvalidApplianceNameException or
 * InvalidChannelNameException. The implicit conversions run the same constructor as new.
 */
using System;
using System.Text.Json.Serialization;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Exceptions;

namespace Torvitec.BleApp.Core.Models
{
    [JsonConverter(typeof(NonemptyStringJsonConverter<ApplianceName>))]
    public class ApplianceName : NonemptyString, IApplianceName
    {
        /// <summary>
        /// Name of an appliance whose name is unknown or invalid.
        /// </summary>
        public static ApplianceName Unnamed => new ApplianceName(Strings.DeviceNameUnnamed);

        public ApplianceName(string name) : base(name)
        {
        }

        public static implicit operator ApplianceName(string name) => new ApplianceName(name);

        protected override InvalidStringException NewInvalidStringException(Exception ex) => new InvalidApplianceNameException(ex);
    }

    [JsonConverter(typeof(NonemptyStringJsonConverter<ChannelName>))]
    public class ChannelName : NonemptyString, IChannelName
    {
        public ChannelName(string name) : base(name)
        {
        }

        public static implicit operator ChannelName(string name) => new ChannelName(name);

        protected override InvalidStringException NewInvalidStringException(Exception ex) => new InvalidChannelNameException(ex);
    }
}
