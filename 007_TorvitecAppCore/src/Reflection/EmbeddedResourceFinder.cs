/*
 * Builds immutable resource queries: each InAssembly or WithFileExtension call returns a new
 * finder with one more assembly or suffix, leaving the original reusable. Names and All enumerate
 * every manifest resource name of every added assembly, filter them by suffix, and project each
 * match into a name or an EmbeddedResource.
 */
namespace Torvitec.App.Core.Reflection
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Reflection;

    using Torvitec.Core;

    public sealed class EmbeddedResourceFinder
    {
        private readonly IImmutableSet<Assembly> _assemblies;
        private readonly IImmutableSet<string> _fileExtensions;

        private EmbeddedResourceFinder(IImmutableSet<Assembly> assemblies, IImmutableSet<string> fileExtensions)
        {
            _assemblies = assemblies;
            _fileExtensions = fileExtensions;
        }

        public EmbeddedResourceFinder InAssembly(Assembly assembly)
        {
            Guard.NotNull(assembly, nameof(assembly));

            // Adding an assembly that is already present leaves the set unchanged.
            return new EmbeddedResourceFinder(_assemblies.Add(assembly), _fileExtensions);
        }

        public EmbeddedResourceFinder WithFileExtension(string fileExtension)
        {
            Guard.NotNull(fileExtension, nameof(fileExtension));

            return new EmbeddedResourceFinder(_assemblies, _fileExtensions.Add(fileExtension));
        }

        public IEnumerable<string> Names => Select((name, assembly) => name);

        public IEnumerable<EmbeddedResource> All => Select((name, assembly) => new EmbeddedResource(name, assembly));

        /// <summary>
        /// Runs lazily, so each enumeration queries the assemblies again.
        /// </summary>
        private IEnumerable<T> Select<T>(Func<string, Assembly, T> projection)
        {
            return _assemblies
                .SelectMany(assembly => assembly.GetManifestResourceNames(), (assembly, resourceName) => new { assembly, resourceName })
                .Where(a => Matches(a.resourceName))
                .Select(a => projection.Invoke(a.resourceName, a.assembly));
        }

        private bool Matches(string resourceName)
        {
            // With no extensions set, every resource name matches.
            if (_fileExtensions.Count <= 0)
            {
                return true;
            }

            // Plain case-insensitive suffix test: ".png" matches "Logo.PNG", and "png" also
            // matches "icon.apng".
            return _fileExtensions.Any(extension => resourceName.EndsWith(extension, StringComparison.OrdinalIgnoreCase));
        }

        public static EmbeddedResourceFinder Empty { get; } = new EmbeddedResourceFinder(ImmutableHashSet<Assembly>.Empty, ImmutableHashSet<string>.Empty);
    }
}
