using System;
using System.Text.Json.Serialization;

namespace Torvitec.App.Core.LicenseModel
{
    /// <summary>
    /// The licence of a package: its name, where its text comes from, and the text itself; each
    /// may be missing.
    /// </summary>
    public class LicenseInfo
    {
        /// <summary>
        /// File name of the license information file.
        /// </summary>
        public const string LicenseInfoFileName = "licenses.json";

        [JsonConstructor]
        public LicenseInfo(Uri sourceUri, string name, string text)
        {
            SourceUri = sourceUri;
            Name = name;
            Text = text;
        }

        public Uri SourceUri { get; }

        public string Name { get; }

        public string Text { get; }
    }
}
