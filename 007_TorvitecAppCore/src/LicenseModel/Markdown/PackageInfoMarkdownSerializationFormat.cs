/*
 * Holds the markers and file names shared by the Markdown writers and readers, and hands out
 * reader and writer instances for single package files and the overview. The writers emit these
 * constants and the readers match against them, so changing one changes both sides of the format.
 */
using System;
using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.App.Core.LicenseModel.Markdown
{
    public class PackageInfoMarkdownSerializationFormat : IPackageInfoSerializationFormat
    {
        public const string OverviewFilename = "OVERVIEW.md";

        public const string OverviewFilenameExternal = "OVERVIEW_EXTERN.md";

        public const string LicenseFilePostfix = "-License.md";

        public const string Title = "# Licenses";

        public const string LicenseSectionBegin = "## ";

        public const string PackageLine = "- ";

        public const string PropertyHeaderEnding = "...";

        public const string PropertySeparator = ": ";

        /// <summary>
        /// Builds the per-package file name from identity and version; "Foo" with "1.0" gives
        /// "Foo-1.0-License.md".
        /// </summary>
        public static string FilenameFor(PackageInfo instance)
        {
            Guard.NotNull(instance, nameof(instance));

            return instance.Identity + "-" + instance.Version + LicenseFilePostfix;
        }

        /// <summary>
        /// Each factory call returns a new instance.
        /// </summary>
        public IFileWriter<PackageInfo> NewPackageInfoWriter()
        {
            return new PackageInfoMarkdownWriter();
        }

        public IFileWriter<IEnumerable<PackageInfo>> NewOverviewWriter()
        {
            return new PackageInfoOverviewMarkdownWriter();
        }

        public IFileReader<PackageInfo> NewPackageInfoReader()
        {
            return new PackageInfoMarkdownReader();
        }

        public IFileReader<PackageInfoOverviewCollection> NewOverviewReader()
        {
            return new PackageInfoOverviewMarkdownReader();
        }
    }
}
