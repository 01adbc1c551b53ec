/*
 * Finds menu concepts by asking the index for matching metadata, then loading each match through a
 * cache or, on a miss, by locating its file with the asset seeker, parsing that XML into a set and
 * picking the concept for the metadata's engine. Every loaded concept goes into one cache owned by
 * the service. RequestCaching raises the cache to its maximum size until the returned object is
 * disposed, which sets it back to the default size.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using Caching;
    using Torvitec.BlueControl.Core.Filters;
    using Torvitec.Core;
    using IO.Assets;
    using Indexing;
    using Input.Xml;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class MenuConceptProviderService : IMenuConceptProviderService
    {
        private readonly IMenuConceptIndex _menuConceptIndex;
        private readonly IMenuConceptXmlParserService _xmlParser;
        private readonly IAssetSeekerService _assetSeeker;

        /// <summary>
        /// Created once per service instance, so every lookup through this service shares the same
        /// cached concepts.
        /// </summary>
        private readonly MenuConceptCache _menuConceptCache;

        public MenuConceptProviderService(IMenuConceptIndex menuConceptIndex, IAssetSeekerService assetSeeker, IMenuConceptXmlParserService xmlParser)
        {
            Guard.NotNull(menuConceptIndex, nameof(menuConceptIndex));
            Guard.NotNull(assetSeeker, nameof(assetSeeker));
            Guard.NotNull(xmlParser, nameof(xmlParser));

            _menuConceptIndex = menuConceptIndex;
            _xmlParser = xmlParser;
            _assetSeeker = assetSeeker;

            _menuConceptCache = new MenuConceptCache();
        }

        public Task<IEnumerable<MenuConcept>> FindAsync(IFilter<MenuConceptMeta> query)
        {
            var metas = _menuConceptIndex.Find(query);

            return LoadMenuConceptsAsync(metas);
        }

        public Task<MenuConcept> FindLatestAsync(IFilter<MenuConceptMeta> query)
        {
            var meta = _menuConceptIndex.Latest(query);

            return LoadMenuConceptAsync(meta);
        }

        /// <summary>
        /// Dispose the returned object to end the caching scope; disposing it calls ResetCache.
        /// </summary>
        public IDisposable RequestCaching()
        {
            _menuConceptCache.Resize(MenuConceptCacheSize.Max);

            return new MenuConceptCachingOperation(ResetCache);
        }

        private async Task<MenuConcept> LoadMenuConceptAsync(MenuConceptMeta menuConceptMeta)
        {
            // A cache hit skips both the file lookup and the XML parsing.
            if (_menuConceptCache.TryGetCachedMenuConceptFor(menuConceptMeta, out MenuConcept menuConcept))
            {
                return menuConcept;
            }

            var path = await _assetSeeker.FullPathForFile(menuConceptMeta.Filename, AssetType.All).ConfigureAwait(false);
            // The parsed set holds one concept per engine, and the dictionary indexer throws
            // KeyNotFoundException when the file has no concept for this metadata's engine.
            menuConcept = (await _xmlParser.ParseFromXmlAsync(path).ConfigureAwait(false))
                .MenuConcepts[menuConceptMeta.Engine];

            _menuConceptCache.Cache(menuConcept);

            return menuConcept;
        }

        private async Task<IEnumerable<MenuConcept>> LoadMenuConceptsAsync(IEnumerable<MenuConceptMeta> menuConceptMeta)
        {
            var loadTasks = new List<Task<MenuConcept>>();
            foreach (var meta in menuConceptMeta)
            {
                // Each load is queued on the thread pool, so all matches load concurrently rather
                // than one after another.
                loadTasks.Add(Task.Run(() => LoadMenuConceptAsync(meta)));
            }

            await Task.WhenAll(loadTasks).ConfigureAwait(false);

            // Results keep the order of the index's metadata. Reading Result cannot block here,
            // because WhenAll has already completed or has rethrown the first load failure.
            return loadTasks.Select(t => t.Result).ToList();
        }

        private void ResetCache()
        {
            _menuConceptCache.Resize(MenuConceptCacheSize.Default);
        }
    }
}
