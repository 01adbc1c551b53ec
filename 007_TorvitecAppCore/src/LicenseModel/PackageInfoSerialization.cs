/*
 * Exposes one shared Markdown format instance, so callers need not create the format themselves.
 */
using Torvitec.App.Core.LicenseModel.Markdown;

namespace Torvitec.App.Core.LicenseModel
{
    public static class PackageInfoSerialization
    {
        public static IPackageInfoSerializationFormat Markdown { get; } = new PackageInfoMarkdownSerializationFormat();
    }
}
