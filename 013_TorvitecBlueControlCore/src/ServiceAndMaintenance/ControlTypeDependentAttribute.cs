/*
 * Attribute for classes and fields that records which Product control types they apply to.
 */
using System;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class ControlTypeDependentAttribute : Attribute
    {
        public Product[] SupportedControlTypes { get; }

        public ControlTypeDependentAttribute(params Product[] supportedControlTypes)
        {
            Guard.NotNull(supportedControlTypes, nameof(supportedControlTypes));
            // Calling the constructor with no arguments produces an empty params array, which
            // fails here with ArgumentException. An explicit null fails the guard above. The array
            // is kept exactly as passed.
            Guard.That<ArgumentException>(supportedControlTypes.Length > 0,
                "At least one supported control type parameter is required", nameof(supportedControlTypes));
            
            SupportedControlTypes = supportedControlTypes;
        }  
    }
}
