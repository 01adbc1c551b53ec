using System;
using System.Text.Json.Serialization;
using Torvitec.Core;

namespace Torvitec.App.Core.LicenseModel
{
    /// <summary>
    /// A package the app ships with and its licence. The Package* and License* members give the
    /// same data the way the licence pages show it.
    /// </summary>
    public class PackageInfo
    {
        [JsonConstructor]
        public PackageInfo(string identity, string version, LicenseInfo license, string iconUrl = null, string projectUrl = null)
        {
            Guard.NotNull(identity, nameof(identity));
            Guard.NotNull(version, nameof(version));

            Identity = identity;
            Version = version;
            License = license;
            IconUrl = iconUrl;
            ProjectUrl = projectUrl;
        }

        public string Identity { get; }

        public string Version { get; }

        public LicenseInfo License { get; }

        public string IconUrl { get; }

        public string ProjectUrl { get; }

        [JsonIgnore]
        public string PackageName => Identity;

        [JsonIgnore]
        public string PackageVersion => Version;

        [JsonIgnore]
        public Uri PackageUrl => ProjectUrl == null ? null : new Uri(ProjectUrl);

        [JsonIgnore]
        public string LicenseType => License?.Name;

        [JsonIgnore]
        public Uri LicenseUrl => License?.SourceUri;

        /// <summary>
        /// Name of the licence text resource of this package, without extension, e.g.
        /// "Foo-1.2.0-License".
        /// </summary>
        [JsonIgnore]
        public string LicenseFilename => $"{Identity}-{Version}-License";
    }
}
