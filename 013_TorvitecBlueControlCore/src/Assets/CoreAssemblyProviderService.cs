/*
 * Resolves the assembly that contains this service type once, at construction, and exposes it
 * read-only from then on.
 */
using System.Reflection;

namespace Torvitec.BlueControl.Core.Assets
{
    public class CoreAssemblyProviderService : ICoreAssemblyProviderService
    {
        public CoreAssemblyProviderService()
        {
            CoreAssembly = Assembly.GetAssembly(typeof(CoreAssemblyProviderService));
        }

        public Assembly CoreAssembly { get; }
    }
}
