/*
 * Loads the warning definitions for a control from a bundled XML file in the device's language.
 * ErrorsFor resolves the file name through FileIndex, retries once with the provider's fallback
 * language when the first lookup fails, turns the name into a full path via the asset seeker, then
 * parses each main element under the document root into a MainError with its sub errors and
 * optional placeholder. When no file is found it throws WarningsNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.IO.Assets;
using Torvitec.BlueControl.Core.IO.Xml;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;
using MvvmCross.Logging;
using CS = Torvitec.BlueControl.Core.Menus.Concept.Indexing.MenuConceptIndex;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings.Input.Xml
{
    public class ErrorsProvider : IErrorsProvider
    {
        private readonly IAssetSeekerService _assetSeeker;
        private readonly IStreamLoaderService _streamLoader;
        private readonly IDeviceLanguageProvider _languageProvider;
        private readonly IMvxLog _logger;

        public ErrorsProvider(IAssetSeekerService assetSeeker, IStreamLoaderService streamLoader, IMvxLogProvider logProvider, IDeviceLanguageProvider languageProvider)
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

        public async Task<IEnumerable<MainError>> ErrorsFor(Control control)
        {
            var language = _languageProvider.LanguageCode;
            var file = await FilepathFor(language, control).ConfigureAwait(false);
            // Null means neither the device language nor the fallback has an index entry, or the
            // asset seeker returned no path; the message names only the first language, not the
            // fallback.
            if (file == null)
                throw new WarningsNotFoundException("Could not load a warnings file for language \"" + language + "\"");
            // ToList parses all entries now, so malformed XML or attributes fail inside this call
            // rather than later during enumeration.
            return XDocumentFromFile(file).Root.Elements("main").Select(MainErrorFromElement).ToList();
        }

        private MainError MainErrorFromElement(XElement element)
        {
            var number = element.Attribute<byte>("value");
            // XElement.Attribute returns null for a missing attribute, so an entry without text
            // throws a NullReferenceException here; the same holds for hint in sub elements.
            var text = element.Attribute("text").Value;
            var subs = element.Elements().Where(e => e.Name == "sub").Select(SubErrorFromElement).ToList();
            var mainError = new MainError(number, text, subs);
            // Only the first placeholder child is used and further ones are ignored; without one,
            // the MainError keeps whatever Placeholder it started with.
            var placeholder = element.Elements().Where(e => e.Name == "placeholder").Select(PlaceholderFromElement).FirstOrDefault();
            if (placeholder != null)
                mainError.Placeholder = placeholder;
            return mainError;
        }

        private SubError SubErrorFromElement(XElement element)
        {
            var number = element.Attribute<byte>("value");
            var text = element.Attribute("text").Value;
            var hint = element.Attribute("hint").Value;
            var priority = element.Attribute<byte>("priority");

            return new SubError(number, text, hint, priority);
        }

        private Placeholder PlaceholderFromElement(XElement element)
        {
            var text = element.Attribute("text").Value;
            var priority = element.Attribute<byte>("priority");
            return new Placeholder(text, priority);
        }

        private async Task<string> FilepathFor(FileIdentifier identifier, Control control, bool allowsFallback = true)
        {
            var filename = default(string);
            if (FileIndex.TryGetFilename(identifier, out filename))
                return await _assetSeeker.FullPathForFile(filename).ConfigureAwait(false);
            _logger.Warn("Could not load a warnings file for language \"" + identifier.Language + "\"");
            if (!allowsFallback)
                return null;
            _logger.Warn("Attempting to load fallback language...");
            // Passing false stops the recursion after one retry: for a language with no entry, the
            // first call logs and tries the fallback, and if that also fails it logs again and
            // returns null.
            return await FilepathFor(_languageProvider.Fallback, control, false).ConfigureAwait(false);
        }

        private Task<string> FilepathFor(string language, Control control, bool allowsFallback = true)
        {
            return FilepathFor(new FileIdentifier(language, control), control, allowsFallback);
        }

        private XDocument XDocumentFromFile(string filename)
        {
            return XDocument.Load(_streamLoader.GetStreamForFilename(filename), LoadOptions.SetLineInfo);
        }
    }
}
