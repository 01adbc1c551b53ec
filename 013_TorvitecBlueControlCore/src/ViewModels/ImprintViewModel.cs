/*
 * Imprint page showing the app version, build number and imprint text. The version comes from the
 * embedded version resource. If reading it throws, the device plugin's app version and build are
 * used instead.
 */
using System;

using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;

using Plugin.DeviceInfo;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public class ImprintViewModel
        : PageViewModel
    {
        public ImprintViewModel()
        {
            Title = Strings.ImprintViewTitle;

            var versionReader = Application.VersionReaderFromAppManifest();
            try
            {
                var version = versionReader.Read();
                Version = version.ToString( 3 );
                BuildVersion = version.Revision.ToString();
            }
            catch ( Exception )
            {
                var deviceInfo = CrossDeviceInfo.Current;
                Version = deviceInfo.AppVersion;
                BuildVersion = deviceInfo.AppBuild;
            }
        }

        public string Version { get; }

        public string BuildVersion { get; }

        public string ImprintText => Strings.ImprintText;
    }
}
