using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.IO.Assets;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using Karambolo.PO;
using MvvmCross.Logging;
using MvvmCross.Localization;

namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Localization
{
	/// <summary>
	/// Provides localized text for entries in the Menu Concept input JSON using a Gettext
	/// PO file.
	/// </summary>
	public class PoMenuConceptLocalizationService : IMenuConceptLocalizationService,
													IMvxLanguageBinder
	{
		private readonly IAssetSeekerService _assetSeeker;
		private readonly IStreamLoaderService _streamLoader;
		private readonly IDeviceLanguageProvider _languageProvider;
		private readonly IMvxLog _logger;

		private POCatalog _catalog;


		/// <summary>
		/// Creates a new <see cref="PoMenuConceptLocalizationService"/>.
		/// </summary>
		/// <param name="assetSeeker">An implementation of the asset seeker to use.</param>
		/// <param name="streamLoader">A steam loader to access the found asset files.</param>
		/// <param name="logProvider">A log provider. Required for construction of a log.</param>
		/// <param name="languageProvider">A language detector that provides the app user's
		/// preferred language and the fallback language if no matching language files are found.</param>
		public PoMenuConceptLocalizationService(IAssetSeekerService assetSeeker,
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

			// Loading starts here without being awaited, so the constructor returns before the
			// catalog exists. Until loading finishes, or if it fails, GetText returns keys
			// unchanged.
			Initialize().InterceptFailures();
		}

		private async Task Initialize()
		{
			IEnumerable<string> translations =
				await _assetSeeker.FindAllAssetsOfTypeAsync(AssetType.Po).ConfigureAwait(false);

			// The phone's language is tried first and the fallback only when no file name ends in
			// "<code>.po". With code "de", "menu_de.po" matches, and so would "xde.po", because
			// only the suffix is compared, ordinally and case-sensitively.
			string fullPathToTranslation = GetPath(_languageProvider.LanguageCode, translations) ??
										   GetPath(_languageProvider.Fallback, translations);

			if (fullPathToTranslation == null)
			{
				_logger.Error($"No translation found for language \"{_languageProvider.LanguageCode}\" " +
							  $"or fallback language \"{_languageProvider.Fallback}\"");
				// The catalog stays null here, so every lookup echoes its key instead of failing.
				return;
			}

			string pathToTranslation = await _assetSeeker.FullPathForFile(fullPathToTranslation,
															AssetType.Po).ConfigureAwait(false);
			Stream stream = _streamLoader.GetStreamForFilename(pathToTranslation);

			var parser = new POParser(new POParserSettings
			{
				StringDecodingOptions = new POStringDecodingOptions
				{
					KeepKeyStringsPlatformIndependent = true
				}
			});

			POParseResult parseResult = parser.Parse(stream);
			if (!parseResult.Success)
			{
				var sb = new StringBuilder();
				foreach (Diagnostic diagnostic in parseResult.Diagnostics)
				{
					sb.Append(" ");
					sb.Append(diagnostic);
				}
				// A parse failure throws inside the unawaited task, leaving the catalog null just
				// as when no file is found.
				throw new FileLoadException($"PO file could not be read.{sb}");
			}

			_catalog = parseResult.Catalog;
		}

		/// <summary>
		/// Gets the localized version of a string entry.
		/// </summary>
		/// <param name="entryKey">A string that refers to the translatable entry.</param>
		/// <returns>Localized string for the key or the key itself if no match was found.</returns>
		public string GetText(string entryKey)
		{
			// Null means loading is still running, found no file or failed.
			if (_catalog == null)
			{
				return entryKey;
			}

			var key = new POKey(entryKey);
			string match = _catalog.GetTranslation(key);

			// An empty translation counts as untranslated, so the key is returned instead of a
			// blank label.
			if (!match.IsNullOrEmpty())
			{
				return match;
			}

			return entryKey;
		}

		/// <summary>
		/// Gets the localized version of a string entry.
		/// </summary>
		/// <param name="entryKey">A string that refers to the translatable entry. This string may
		/// contain blanks that will be replaced by the arguments given in
		/// parameter <paramref name="args"/>.</param>
		/// <param name="args">Arguments to be inserted into the string referred to by
		/// <paramref name="entryKey"/>.</param>
		/// <returns>Localized string for the key or the key itself if no match was found.</returns>
		public string GetText(string entryKey, params object[] args)
		{
			string loc = GetText(entryKey);
			// When no translation exists, the key itself becomes the format string, so keys must
			// be valid format strings. A stray brace or a placeholder index past args throws
			// FormatException.
			return string.Format(CultureInfo.CurrentCulture, loc, args);
		}

		private static string GetPath(string id, IEnumerable<string> translations)
		{
			// Returns the first match in the order the asset seeker lists files, so with several
			// matching files which one wins depends on that order.
			return translations.FirstOrDefault(t => t.EndsWith(id + ".po", System.StringComparison.Ordinal));
		}
	}
}
