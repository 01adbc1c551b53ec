/*
 * Writes one package's license file in the layout that PackageInfoMarkdownReader parses:
 * "Namespace.Name: value" header lines, then the "..." terminator, then the raw license text.
 * Identity and version are always written. Project URL, icon URL, license name and source URI are
 * written only when they are not null. The file name comes from the shared format helper, so it
 * matches the identity-and-version naming used elsewhere.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Torvitec.Core;

namespace Torvitec.App.Core.LicenseModel.Markdown
{
    public class PackageInfoMarkdownWriter: BaseFileWriter<PackageInfo>
    {
        protected override String FilenameFor(PackageInfo instance)
        {
            return PackageInfoMarkdownSerializationFormat.FilenameFor(instance);
        }

        public override async Task Write(PackageInfo instance, TextWriter writer)
        {
            var licenseInfo = instance.License;

            await WriteProperty(writer, "PackageInfo", "Identity", instance.Identity).ConfigureAwait(false);
            await WriteProperty(writer, "PackageInfo", "Version", instance.Version).ConfigureAwait(false);
            if (instance.ProjectUrl != null)
            {
                await WriteProperty(writer, "PackageInfo", "ProjectUrl", instance.ProjectUrl).ConfigureAwait(false);
            }
            if (instance.IconUrl != null)
            {
                await WriteProperty(writer, "PackageInfo", "IconUrl", instance.IconUrl).ConfigureAwait(false);
            }
            if (licenseInfo != null)
            {
                if (licenseInfo.Name != null)
                {
                    await WriteProperty(writer, "LicenseInfo", "Name", licenseInfo.Name).ConfigureAwait(false);
                }
                if (licenseInfo.SourceUri != null)
                {
                    await WriteProperty(writer, "LicenseInfo", "SourceUri", licenseInfo.SourceUri).ConfigureAwait(false);
                }
            }

            // The terminator is written even when there is no text, because it marks the end of
            // the header.
            await writer.WriteLineAsync(PackageInfoMarkdownSerializationFormat.PropertyHeaderEnding).ConfigureAwait(false);

            // The text comes after the terminator so that the reader's ReadToEndAsync collects it;
            // the reader trims it, which drops the newline that WriteLineAsync adds.
            if (licenseInfo?.Text != null)
            {
                await writer.WriteLineAsync(licenseInfo.Text).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes "name: value" using the value's ToString; ("PackageInfo.Version", "1.2.0") gives
        /// "PackageInfo.Version: 1.2.0".
        /// </summary>
        private static Task WriteProperty(TextWriter writer, String name, Object value)
        {
            Guard.NotNull(writer, nameof(writer));
            Guard.NotNull(name, nameof(name));
            Guard.NotNull(value, nameof(value));

            var line = $"{name}{PackageInfoMarkdownSerializationFormat.PropertySeparator}{value}";

            return writer.WriteLineAsync(line);
        }

        /// <summary>
        /// Joins namespace and name with a dot, giving ids such as "LicenseInfo.SourceUri", which
        /// must match the strings the reader compares against.
        /// </summary>
        private static Task WriteProperty(TextWriter writer, String nameSpace, String name, Object value)
        {
            Guard.NotNull(nameSpace, nameof(nameSpace));
            Guard.NotNull(name, nameof(name));
            Guard.NotNull(value, nameof(value));

            return WriteProperty(writer, nameSpace + "." + name, value);
        }
    }
}
