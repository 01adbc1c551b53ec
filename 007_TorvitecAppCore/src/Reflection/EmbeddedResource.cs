/*
 * Wraps a named manifest resource with the assembly that holds it, so the resource's content can
 * be opened on demand as a stream.
 */
namespace Torvitec.App.Core.Reflection
{
    using System.IO;
    using System.Reflection;

    using Torvitec.Core;

    public class EmbeddedResource
    {
        public string Name { get; }

        public Assembly Assembly { get; }

        public EmbeddedResource(string name, Assembly assembly)
        {
            Guard.NotNull(name, nameof(name));
            Guard.NotNull(assembly, nameof(assembly));

            Name = name;
            Assembly = assembly;
        }

        public Stream OpenStream()
        {
            // Each call opens a new stream that the caller must dispose; it is null when the
            // assembly has no resource by this name.
            return Assembly.GetManifestResourceStream(Name);
        }

        /// <summary>
        /// Starts with no assemblies, so it yields nothing until InAssembly adds some; the derived
        /// finders are new instances and leave this one unchanged.
        /// </summary>
        public static EmbeddedResourceFinder Finder { get; } = EmbeddedResourceFinder.Empty;
    }
}
