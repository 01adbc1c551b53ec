/*
 * Placeholder appliance for a device id with nothing else known, passing ApplianceName.Unnamed, -1
 * and null to the base constructor.
 */
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Services;
using MvvmCross;
using System;

namespace Torvitec.BleApp.Core.Models
{
    public class UnknownAppliance : Appliance
    {
        public UnknownAppliance(Guid deviceId) : base(deviceId, ApplianceName.Unnamed, -1, null)
        {
        }
    }
}
