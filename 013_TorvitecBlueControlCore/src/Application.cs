/*
 * Starts the MvvmCross application. It runs the base initialization and the app setup, then
 * registers the role selection view model as the first screen. It also builds a version reader
 * over an embedded resource.
 */
using System.Reflection;

using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Configurations;
using Torvitec.BlueControl.Core.Setups;

using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core
{
    public sealed class Application
        : MvxApplication
    {
        public override void Initialize()
        {
            base.Initialize();

            new AppSetup().Initialize();

            // Initialize device's root level view model.
            RegisterAppStart<SelectRoleViewModel>();
        }

        /// <summary>
        /// Retrieve the version reader from the application manifest.
        /// </summary>
        public static IVersionReader VersionReaderFromAppManifest()
        {
            var applicationType = typeof( BashExportsVersionReader );
            // The resource name is the reader type's namespace plus ".VERSION", so namespace "A.B"
            // looks up "A.B.VERSION".
            var versionResourceName = $"{applicationType.Namespace}.VERSION";
            // GetManifestResourceStream returns null when no resource has that name.
            var versionStream = applicationType.Assembly.GetManifestResourceStream( versionResourceName );

            return new BashExportsVersionReader( versionStream );
        }
    }
}
