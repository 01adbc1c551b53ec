/*
 * Exposes one fixed reflection Assembly through a read-only property.
 */
using System.Reflection;

namespace Torvitec.BlueControl.Core.Assets
{
    public interface ICoreAssemblyProviderService
    {
        Assembly CoreAssembly { get; }
    }
}
