/*
 * Loads a menu concept XML file through the stream loader, reads the schema name from its root,
 * and hands the root to the first registered parser whose SupportedSchema equals that name. The
 * constructor builds two parsers, one per schema version, and both share the injected localization
 * service. The async overloads run the synchronous parse on the thread pool and log the elapsed
 * time. The batch overload starts every file at once and waits for all of them. Errors holds the
 * error list of the last parser that finished parsing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.IO.Assets;
using Torvitec.BlueControl.Core.IO.Xml;
using Torvitec.BlueControl.Core.Menus.Concept.Input.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.V10;
using Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.V11;
using Torvitec.Core;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml
{
    public class MenuConceptXmlParserService : IMenuConceptXmlParserService
    {
        private readonly IStreamLoaderService _streamLoader;
        private readonly IMvxLog _log;
        private readonly IReadOnlyList<IXmlParser> _parsers;

        public bool HasErrors => this.Errors.Count > 0;

        /// <summary>
        /// Starts as an empty list, so HasErrors is false before any parse.
        /// </summary>
        public IReadOnlyList<XmlParseError> Errors { get; private set; } = new List<XmlParseError>();

        public MenuConceptXmlParserService(IMenuConceptLocalizationService localizationService,
            IStreamLoaderService streamLoader,
            IMvxLogProvider logProvider)
        {
            Guard.NotNull(localizationService, nameof(localizationService));
            Guard.NotNull(streamLoader, nameof(streamLoader));
            Guard.NotNull(logProvider, nameof(logProvider));

            _streamLoader = streamLoader;
            _log = logProvider.GetLogFor(this);

            _parsers = new List<IXmlParser>
            {
                new XmlParserV10(localizationService),
                new XmlParserV11(localizationService)
            };
        }

        public MenuConceptSet ParseFromXml(string filename)
        {
            // Loading happens outside the try, so a missing file or malformed XML reaches the
            // caller as an exception. An unknown schema or a failure inside the parser instead
            // yields an empty MenuConceptSet.
            var document = this.XDocumentFromFile(filename);
            var schema = XmlSchemaLocator.GetSchemaName(document);
            try
            {            
                var parser = this.GetParserForSchema(schema);
                var result = parser.ParseParameterSet(document.Root);
                this.Errors = parser.Errors;
                return result;
            }
            catch (Exception)
            {
                return new MenuConceptSet();
            }
        }

        public Task<MenuConceptSet> ParseFromXmlAsync(string fileName)
        {
            return Task.Run(() =>
            {
                var stopwatch = Stopwatch.StartNew();
                var menuConcept = this.ParseFromXml(fileName);
                stopwatch.Stop();
                this._log.Info($"Loaded {fileName} in {stopwatch.Elapsed}"); 
                return menuConcept;
            });
        }

        public async Task<IEnumerable<MenuConceptSet>> ParseFromXmlAsync(IEnumerable<string> files)
        {
            var parseTasks = new List<Task<MenuConceptSet>>();
            foreach (var filename in files)
            {
                parseTasks.Add(this.ParseFromXmlAsync(filename));
            }
            await Task.WhenAll(parseTasks);
            // Results come back in the order of the input files, since each task keeps its
            // position in parseTasks.
            return parseTasks.Select(parseTask => parseTask.Result).ToList();
        }

        private IXmlParser GetParserForSchema(string schema)
        {
            // Schema names are matched exactly and case-sensitively; if two parsers claim the same
            // name, list order decides.
            var result = this._parsers.FirstOrDefault(p => p.SupportedSchema.Equals(schema));
            if (result == null)
            {
                throw new KeyNotFoundException("No parser found for schema '" + schema + "'.");
            }
            return result;
        }

        private XDocument XDocumentFromFile(string filename)
        {
            var stream = this._streamLoader.GetStreamForFilename(filename);

            if (stream == null)
            {
                throw new FileNotFoundException($"Found no menu concept xml file with name '{filename}'", filename);
            }

            // SetLineInfo keeps line and column positions on the loaded nodes.
            return XDocument.Load(stream, LoadOptions.SetLineInfo);
        }
    }
}
