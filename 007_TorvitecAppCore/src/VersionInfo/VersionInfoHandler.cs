/*
 * Stores and reads release notes per app name and version in a LiteDB collection of
 * VersionInfoObject. SaveReleaseNotesAsync runs on the thread pool: it finds or inserts the record
 * for the pair, then merges the language-to-text entries over any existing ones. GetVersionInfo
 * looks the pair up and returns VersionInfoModel.Empty when no record exists; otherwise it picks
 * the text for the requested language.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.LiteDb;

namespace Torvitec.App.Core.VersionInfo
{
    using Torvitec.Core;

    public class VersionInfoHandler : LiteDbHandler, IVersionInfoHandler
    {
        public async Task SaveReleaseNotesAsync(string appName, string version, Dictionary<string, string> releaseNotes)
        {
            Guard.NotNull(releaseNotes, nameof(releaseNotes));

            await Task.Run(() =>
            {
                var col = this.LiteDb.GetCollection<VersionInfoObject>();
                // A unique index makes LiteDB reject a second document with the same
                // VersionInfoId.
                col.EnsureIndex(x => x.VersionInfoId, true);

                VersionInfoObject? versionInfoObject = null;
                var versionInfoId = new VersionInfoId(appName, version);
                if (col.Exists(x => x.VersionInfoId == versionInfoId))
                {
                    versionInfoObject = col.FindOne(x => x.VersionInfoId == versionInfoId);
                }

                if (versionInfoObject == null)
                {
                    versionInfoObject = new VersionInfoObject
                    {
                        VersionInfoId = versionInfoId
                    };
                    // A new record is inserted empty and written again by the update below once
                    // its notes are merged.
                    col.Insert(versionInfoObject);
                }

                if (releaseNotes == null)
                {
                    return;
                }

                foreach (var releaseNote in releaseNotes)
                {
                    // The indexer overwrites an existing entry for the same language and leaves
                    // other languages untouched.
                    versionInfoObject.ReleaseInfos[releaseNote.Key] = releaseNote.Value;
                }

                col.Update(versionInfoObject);
            })!.ConfigureAwait(false);
        }

        public VersionInfoModel GetVersionInfo(string appName, string version, string languageId)
        {
            Guard.NotNull(appName, nameof(appName));
            Guard.NotNull(version, nameof(version));
            Guard.NotNull(languageId, nameof(languageId));

            var col = this.LiteDb.GetCollection<VersionInfoObject>();
            var versionInfoId = new VersionInfoId(appName, version);
            // A missing record returns Empty here instead of null, so callers need no null check.
            var queriedVersionInfo = col.FindOne(x => x.VersionInfoId == versionInfoId);
            if (queriedVersionInfo == null)
            {
                return VersionInfoModel.Empty;
            }

            return queriedVersionInfo.ToVersionInfoModel(languageId);
        }
    }
}
