/*
 * Document stored in LiteDB: an Id, an app-and-version key and a map from language id to
 * release-note text. ToVersionInfoModel picks the text for the requested language. It falls back
 * to "en" only when that language key is absent, and returns VersionInfoModel.Empty when no
 * non-empty text is found.
 */
using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.App.Core.VersionInfo
{
    internal class VersionInfoObject
    {
        internal VersionInfoObject()
        {
            this.ReleaseInfos = new Dictionary<string, string>();
        }

        public int Id { get; set; }
         
        public VersionInfoId? VersionInfoId { get; set; }
        public Dictionary<string, string> ReleaseInfos { get; set; } 

        internal VersionInfoModel ToVersionInfoModel(string languageId)
        {
            Guard.NotNull(languageId, nameof(languageId));

            // A present key with empty text yields Empty and does not fall back. With {"de": "",
            // "en": "Fixes"}, asking for "de" gives Empty, while asking for "fr" gives "Fixes".
            var containsLanguageId = ReleaseInfos.ContainsKey(languageId);

            string? releaseInfo = string.Empty;

            if (containsLanguageId)
            {
                if (ReleaseInfos.TryGetValue(languageId, out string? localizedReleaseInfo))
                {
                    if (!string.IsNullOrEmpty(localizedReleaseInfo))
                    {
                        releaseInfo = localizedReleaseInfo;
                    }
                }
            }
            else
            {
                if (ReleaseInfos.TryGetValue("en", out string? englishReleaseInfo))
                {
                    if (!string.IsNullOrEmpty(englishReleaseInfo))
                    {
                        releaseInfo = englishReleaseInfo;
                    }
                }
            }

            if (!string.IsNullOrEmpty(releaseInfo))
            {
                return new VersionInfoModel
                {
                    AppName = this.VersionInfoId!.AppName,
                    Version = this.VersionInfoId.Version,
                    ReleaseNotes = releaseInfo
                };
            }

            return VersionInfoModel.Empty;
        }
    }

    /// <summary>
    /// Pair of app name and version used as the lookup key for a record.
    /// </summary>
    internal class VersionInfoId
    {
        public string? AppName { get; set; }

        public string? Version { get; set; }

        public VersionInfoId(string appName, string version)
        {
            this.AppName = appName;
            this.Version = version;
        }
    }
}
