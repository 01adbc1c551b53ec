/*
 * Appliance connectivity that raises property-change notifications, must be disposed, and offers a
 * Freeze and a Melt operation.
 */
using System;
using System.ComponentModel;

namespace Torvitec.BleApp.Core.Models.Connectivity
{
    public interface IFreezableApplianceConnectivity : IApplianceConnectivity, INotifyPropertyChanged, IDisposable
    {
        void Freeze();
        void Melt();
    }
}
