/*
 * Resolves storage from the global provider, not the given one, so IStorageService must be
 * registered beforehand; it then sets itself up with ioc.
 */
using Torvitec.App.Core.Services;
using MvvmCross;
using MvvmCross.IoC;

namespace Torvitec.App.Core.Setups
{
    /// <summary>
    /// Sets up the storage layer.
    /// </summary>
    public class StorageSetup : IComponentSetup
    {
        /// <inheritdoc />
        public void Initialize(IMvxIoCProvider ioc)
        {
            var storage = Mvx.IoCProvider.Resolve<IStorageService>();
            storage.Initialize(ioc);
        }
    }
}
