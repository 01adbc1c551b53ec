/*
 * Opens a stream for an embedded resource of the core assembly by its full manifest name, such as
 * a name returned by AssetSeekerService.FullPathForFile.
 */
using System.IO;
using System.Reflection;
using Torvitec.BlueControl.Core.Assets;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.IO.Assets
{
    public class AssetStreamLoaderService : IStreamLoaderService
    {
        private readonly Assembly _coreAssembly;

        public AssetStreamLoaderService(ICoreAssemblyProviderService assemblyProvider)
        {
            Guard.NotNull(assemblyProvider, nameof(assemblyProvider));
            this._coreAssembly = assemblyProvider.CoreAssembly;
        }

        public Stream GetStreamForFilename(string filename)
        {
            // GetManifestResourceStream returns null when no resource has exactly this name, so
            // callers must check for null and dispose the stream they receive.
            return _coreAssembly.GetManifestResourceStream(filename);
        }
    }
}
