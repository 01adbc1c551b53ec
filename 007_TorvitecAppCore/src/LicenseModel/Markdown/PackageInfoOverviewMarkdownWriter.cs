/*
 * Writes the overview file: a title, then one "## " section per license name in sorted order, each
 * listing "- identity (version)" lines sorted by identity. Packages with no license, or with a
 * license that has no name, are grouped under "Unknown". The file name is always OVERVIEW.md,
 * whatever the input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.App.Core.LicenseModel.Markdown
{
    public class PackageInfoOverviewMarkdownWriter: BaseFileWriter<IEnumerable<PackageInfo>>
    {
        protected override String FilenameFor(IEnumerable<PackageInfo> instance)
        {
            return PackageInfoMarkdownSerializationFormat.OverviewFilename;
        }

        public override async Task Write(IEnumerable<PackageInfo> instance, TextWriter writer)
        {
            Guard.NotNull(writer, nameof(writer));
            Guard.NotNull(instance, nameof(instance));

            // Groups packages by license name; a package given twice is kept twice and produces
            // two lines.
            var packagesForLicenses = new Dictionary<String, List<PackageInfo>>();
            foreach (var package in instance)
            {
                var licenseName = package.License?.Name ?? "Unknown";

                List<PackageInfo> licensedPackages;
                if (!packagesForLicenses.TryGetValue(licenseName, out licensedPackages))
                {
                    licensedPackages = new List<PackageInfo>();
                    packagesForLicenses[licenseName] = licensedPackages;
                }

                licensedPackages.Add(package);
            }

            await writer.WriteLineAsync(PackageInfoMarkdownSerializationFormat.Title).ConfigureAwait(false);

            foreach (var licenseName in packagesForLicenses.Keys.OrderBy(s => s))
            {
                // The blank lines around each heading match neither the heading nor the bullet
                // prefix, so the overview reader skips them.
                await writer.WriteLineAsync().ConfigureAwait(false);
                await writer.WriteLineAsync(PackageInfoMarkdownSerializationFormat.LicenseSectionBegin + licenseName).ConfigureAwait(false);
                await writer.WriteLineAsync().ConfigureAwait(false);

                // Identity "Foo" with version "1.0" gives "- Foo (1.0)", which the overview reader
                // splits at the brackets.
                foreach (var package in packagesForLicenses[licenseName].OrderBy(p => p.Identity))
                {
                    await writer.WriteLineAsync(PackageInfoMarkdownSerializationFormat.PackageLine + package.Identity + " (" + package.Version + ")").ConfigureAwait(false);
                }
            }
        }
    }
}
