/*
 * Localized error for an invalid appliance name, with message key "device_name_invalid" and
 * Strings.DeviceNameValidityrules as its rules hint.
 */
using System;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class InvalidApplianceNameException : InvalidStringException
    {
        public override string ValidityRulesHint => Strings.DeviceNameValidityrules;

        public InvalidApplianceNameException(Exception innerException)
            : base("device_name_invalid", innerException)
        {
        }
    }
}
