/*
 * Parses one package's license file. The file starts with a header of "Namespace.Name: value"
 * lines, ended by a "..." line, and everything after that is the license text. Header lines
 * without the separator, and ids not recognized here, are skipped. This is the layout
 * PackageInfoMarkdownWriter emits, so the two must change together.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Torvitec.App.Core.LicenseModel.Markdown
{
    public class PackageInfoMarkdownReader: BaseFileReader<PackageInfo>
    {
        public override async Task<PackageInfo> Read(TextReader reader)
        {
            String identity = null;
            String version = null;

            String iconUrl = null;
            String projectUrl = null;

            String licenseName = null;
            String licenseSourceUri = null;

            while (true)
            {
                var line =  await reader.ReadLineAsync().ConfigureAwait(false);
                if (line == null) break;

                // The header ends here, and the loop must stop before reading on, because
                // ReadToEndAsync below takes every remaining line as license text.
                if (line.StartsWith(PackageInfoMarkdownSerializationFormat.PropertyHeaderEnding, StringComparison.Ordinal))
                {
                    break;
                }

                // Splits at the first ": " only, so a value that itself contains ": " stays whole;
                // "PackageInfo.Version: 1.2.0" gives id "PackageInfo.Version" and value "1.2.0".
                var index = line.IndexOf(PackageInfoMarkdownSerializationFormat.PropertySeparator, StringComparison.Ordinal);
                if (index != -1)
                {
                    var id = line.Substring(0, index).Trim();
                    var value = line.Substring(index + PackageInfoMarkdownSerializationFormat.PropertySeparator.Length).Trim();

                    // Ids are compared ordinally and case-sensitively; if an id repeats, the later
                    // value overwrites the earlier one.
                    if (id == "PackageInfo.Identity")
                    {
                        identity = value;
                    }
                    else if (id == "PackageInfo.Version")
                    {
                        version = value;
                    }
                    else if (id == "PackageInfo.ProjectUrl")
                    {
                        projectUrl = value;
                    }
                    else if (id == "PackageInfo.IconUrl")
                    {
                        iconUrl = value;
                    }
                    else if (id == "LicenseInfo.Name")
                    {
                        licenseName = value;
                    }
                    else if (id == "LicenseInfo.SourceUri")
                    {
                        licenseSourceUri = value;
                    }
                }
            }

            // Only identity and version are required. If the stream ends with no "..." line, the
            // text read below is simply empty.
            if (identity == null || version == null)
            {
                throw new FormatException("Expected to read at least a package identity and version from given markdown file");
            }

            var licenseText = (await reader.ReadToEndAsync().ConfigureAwait(false)).Trim();

            // The Uri constructor throws on a relative or malformed source value, so a bad
            // "LicenseInfo.SourceUri" line fails the whole read.
            var licenseInfo = new LicenseInfo(licenseSourceUri == null ? null : new Uri(licenseSourceUri), licenseName, licenseText);

            return new PackageInfo(identity, version, licenseInfo, iconUrl, projectUrl);
        }
    }
}
