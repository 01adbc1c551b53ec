/*
 * Registers CameraPermission as the ICameraPermission singleton, built on first resolve rather
 * than during setup.
 */
using Torvitec.App.Core.Services.Permissions;
using MvvmCross.IoC;

namespace Torvitec.App.Core.Setups
{
    /// <summary>
    /// Initializes the permissions service.
    /// </summary>
    public class PermissionSetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            ioc.LazyConstructAndRegisterSingleton<ICameraPermission, CameraPermission>();
        }
    }
}
