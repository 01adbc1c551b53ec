/*
 * Database-backed store of release notes that saves a string-keyed set of notes per app name and
 * version, and reads version info for a given language.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.LiteDb;

namespace Torvitec.App.Core.VersionInfo
{
    public interface IVersionInfoHandler : ILiteDbHandler
    {
        Task SaveReleaseNotesAsync(string appName, string version, Dictionary<string, string> releaseNotes);
        VersionInfoModel GetVersionInfo(string appName, string version, string languageId);
    }
}
