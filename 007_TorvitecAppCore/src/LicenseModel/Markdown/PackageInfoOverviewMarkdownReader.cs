/*
 * Parses the overview file back into a flat package list. Each "## " heading starts a license
 * group, and each "- " line after it becomes a package tied to that group's LicenseInfo. Lines
 * before the first heading, such as the title, are ignored. A recovered license carries only its
 * name, with no URI or text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Torvitec.App.Core.LicenseModel.Markdown
{
    public class PackageInfoOverviewMarkdownReader: BaseFileReader<PackageInfoOverviewCollection>
    {
        public override async Task<PackageInfoOverviewCollection> Read(TextReader reader)
        {
            var packages = new List<PackageInfo>();

            LicenseInfo currentLicense = null;

            while (true)
            {
                var line =  await reader.ReadLineAsync().ConfigureAwait(false);
                if (line == null) break;

                if (line.StartsWith(PackageInfoMarkdownSerializationFormat.LicenseSectionBegin, StringComparison.Ordinal))
                {
                    var licenseName = line.Substring(PackageInfoMarkdownSerializationFormat.LicenseSectionBegin.Length).Trim();
                    currentLicense = new LicenseInfo(null, licenseName, null);
                }

                if (line.StartsWith(PackageInfoMarkdownSerializationFormat.PackageLine, StringComparison.Ordinal) && currentLicense != null)
                {
                    String license;
                    var version = string.Empty;

                    var indexOfOpeningBracket = line.IndexOf('(');
                    var indexOfClosingBracket = line.IndexOf(')');

                    // With no "(", the whole bullet text is the identity and the version stays
                    // empty.
                    if (indexOfOpeningBracket == -1)
                    {
                        license = line.Substring(PackageInfoMarkdownSerializationFormat.PackageLine.Length).Trim();
                    }
                    else
                    {
                        // Takes the text from after the bullet to one character before "(",
                        // dropping the space the writer puts there; "- Foo (1.0)" gives identity
                        // "Foo" and version "1.0".
                        license = line.Substring(PackageInfoMarkdownSerializationFormat.PackageLine.Length, indexOfOpeningBracket - PackageInfoMarkdownSerializationFormat.PackageLine.Length - 1).Trim();
                        version = line.Substring(indexOfOpeningBracket+1, indexOfClosingBracket - indexOfOpeningBracket - 1).Trim();
                    }

                    // All packages under one heading share the same LicenseInfo instance.
                    var package = new PackageInfo(license,version, currentLicense);
                    packages.Add(package);
                }
            }

            return new PackageInfoOverviewCollection(packages);
        }
    }
}
