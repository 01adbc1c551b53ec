/*
 * Carries one release note with its app name and version; Empty is a shared instance whose three
 * properties are null.
 */
namespace Torvitec.App.Core.VersionInfo
{
    public class VersionInfoModel
    {
        public static VersionInfoModel Empty = new();

        public string? AppName { get; set; }
        public string? Version { get; set; }

        public string? ReleaseNotes { get; set; }
    }
}
