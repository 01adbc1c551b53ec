/*
 * Exposes a single Host Uri to whatever reads the configuration.
 */
using System;


namespace SAL.BlueConnect.API.Devices.Config
{
    public interface IConfig
    {
        Uri Host { get; }
    }
}
