/*
 * Finds embedded resources in the core assembly by asset type. Each type maps to a file-name
 * suffix, and the service lists the manifest resource names ending in it. Because suffixes
 * overlap, a name that ends in another type's longer suffix is excluded, so "x.warning.xml" counts
 * as Warnings and not as MenuConcept. FullPathForFile searches those names for one ending in the
 * requested file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Assets;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.IO.Assets
{
    public class AssetSeekerService : IAssetSeekerService
    {
        private readonly Assembly _coreAssembly;

        /// <summary>
        /// Suffixes are compared against the end of resource names, ignoring case. Types without an
        /// entry, such as All, get an empty suffix, which matches every resource.
        /// </summary>
        private readonly Dictionary<AssetType, string> _filetypes = new Dictionary<AssetType, string>
                                                                    {
                                                                        {AssetType.MenuConcept, "xml"},
                                                                        {AssetType.Warnings, "warning.xml"},
                                                                        {AssetType.Localization, "localization.xml"},
                                                                        {AssetType.Po, "po"}
                                                                    };

        public AssetSeekerService(ICoreAssemblyProviderService assemblyProvider)
        {
            Guard.NotNull(assemblyProvider, nameof(assemblyProvider));
            this._coreAssembly = assemblyProvider.CoreAssembly;
        }

        protected string FileExtensionFor(AssetType type)
        {
            if (_filetypes.TryGetValue(type, out var extension))
            {
                return extension;
            }

            // When no entry contains a given FileType, we return as empty entry
            // This means that all assets will be loaded
            return string.Empty;
        }

        public Task<IEnumerable<string>> FindAllAssetsOfTypeAsync(AssetType type)
        {
            var extension = FileExtensionFor(type);
            // The names are read synchronously and wrapped in a completed task; the Where is lazy,
            // so filtering happens when the result is enumerated.
            return Task.FromResult(
                _coreAssembly
                    .GetManifestResourceNames()
                    .Where(f => IsFiletype(f, extension))
            );
        }

        /// <exception cref="FileNotFoundException"></exception>
        public async Task<string> FullPathForFile(string filename, AssetType type = AssetType.All)
        {
            var allAssetsNames = (await this.FindAllAssetsOfTypeAsync(type).ConfigureAwait(false)).ToList();

            // Matching is by suffix and the first hit wins, so "menu.xml" also matches a resource
            // named "mainmenu.xml" if that name comes first.
            var assetName = allAssetsNames.FirstOrDefault(f => f.EndsWith(filename, StringComparison.OrdinalIgnoreCase));

            if (assetName == null)
            {
                throw new FileNotFoundException(
                    $"File \"{filename}\" not found. Maybe you forgot to mark as EmbeddedResource?");
            }

            return assetName;
        }

        private bool IsFiletype(string filename, string expectedExtension)
        {
            if (expectedExtension.IsNullOrEmpty())
            {
                return true;
            }

            // Only other suffixes at least as long as the expected one can shadow it. For "xml",
            // both "warning.xml" and "localization.xml" are checked, while for "warning.xml" the
            // shorter "xml" and "po" are ignored.
            var invalidExtensions = _filetypes
                .Values
                .Except(new[] { expectedExtension })
                .Where(s => s.Length >= expectedExtension.Length);

            if (!filename.EndsWith(expectedExtension, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // A name ending in a longer suffix belongs to that other type, so
            // "de.localization.xml" is not returned for MenuConcept.
            if (invalidExtensions.Any(unwanted => filename.EndsWith(unwanted, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            return true;
        }
    }
}
