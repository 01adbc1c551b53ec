/*
 * Loads the menu infos for a control in the device language from an XML asset. FileIndex, keyed by
 * FileIdentifier, supplies the file name. If the device language has no entry, the lookup is
 * retried once with the fallback language. MenuInfoNotFoundException is thrown when neither
 * language yields a path. The file is read through XmlDtoReader, and each DTO is converted to a
 * MenuInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.IO.Assets;
using Torvitec.BlueControl.Core.IO.Xml;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Info.IO;
using Torvitec.Core;
using MvvmCross.Logging;
using Acr.UserDialogs;
using Torvitec.App.Core.Extensions.Platform.Logging;

namespace Torvitec.BlueControl.Core.Menus.Info
{
    public class MenuInfoProvider : IMenuInfoProvider
    {
        private readonly IAssetSeekerService _assetSeeker;
        private readonly IStreamLoaderService _streamLoader;
        private readonly IDeviceLanguageProvider _languageProvider;
        private readonly IMvxLog _logger;

        public MenuInfoProvider(IAssetSeekerService assetSeeker,
                                IStreamLoaderService streamLoader,
                                IMvxLogProvider logProvider,
                                IDeviceLanguageProvider languageProvider)
        {
            Guard.NotNull(assetSeeker, nameof(assetSeeker));
            Guard.NotNull(streamLoader, nameof(streamLoader));
            Guard.NotNull(logProvider, nameof(logProvider));
            Guard.NotNull(languageProvider, nameof(languageProvider));

            _assetSeeker = assetSeeker;
            _streamLoader = streamLoader;
            _languageProvider = languageProvider;
            _logger = logProvider.GetLogFor(this);
        }


        public async Task<IReadOnlyList<MenuInfo>> MenuInfosForControlAsync(Control control)
        {
            var language = _languageProvider.LanguageCode;

            var filepath = await FilepathFor(language, control)
                               .ConfigureAwait(false);

            // FilepathFor returns null when neither the device language nor the fallback language
            // has an index entry.
            if(filepath == null)
            {
                throw new MenuInfoNotFoundException(
                    $"Could not load a menu info file for language \"{language}\" and control \"{control}\"");
            }

            // The stream is disposed after Map returns, and Map has already copied the results
            // into a list, so nothing reads the stream later.
            using(var stream = _streamLoader.GetStreamForFilename(filepath))
            {
                var reader = new XmlDtoReader<MenuInfoDtoList>(stream);
                var dtos = reader.Read();

                return Map(dtos);
            }
        }

        private IReadOnlyList<MenuInfo> Map(MenuInfoDtoList dtos)
        {
            // ToList forces every conversion now, while the stream is still open.
            return dtos.Infos.Select(dto => dto.ToMenuInfo())
                             .ToList();
        }

        private async Task<String> FilepathFor(FileIdentifier identifier, Boolean allowsFallback = true)
        {
            // When the index has a name, its full path is returned as it stands, and the fallback
            // language is not tried.
            if(FileIndex.TryGetFilename(identifier, out var filename))
            {
                return await _assetSeeker.FullPathForFile(filename, AssetType.All)
                                         .ConfigureAwait(false);
            }

            _logger.Warn(
                $"Could not load menu info texts for language \"{identifier.Language}\" and control \"{identifier.Control}.\"");

            if(allowsFallback)
            {
                _logger.Warn("Attempting to load fallback language...");

                // The recursive call passes allowsFallback false, so at most two lookups happen:
                // the device language, then the fallback.
                return await FilepathFor(_languageProvider.Fallback, identifier.Control, allowsFallback: false)
                           .ConfigureAwait(false);
            }

            // Reached on the fallback attempt; the caller turns this null into
            // MenuInfoNotFoundException.
            return null;
        }

        private Task<String> FilepathFor(String language, Control control, Boolean allowsFallback = true)
        {
            return FilepathFor(new FileIdentifier(language, control), allowsFallback);
        }
    }
}
