/*
 * Bundles an assembly and a title into an immutable parameter object; the constructor guards both
 * against null before storing them.
 */
using System.Reflection;
using Torvitec.Core;

namespace Torvitec.App.Core.Models.ViewModelParameters
{
    public class PackageInfoListParameter
    {
        public Assembly Assembly { get; }

        public string Title { get; }

        public PackageInfoListParameter(Assembly assembly, string title)
        {
            Guard.NotNull(assembly, nameof(assembly));
            Guard.NotNull(title, nameof(title));

            Assembly = assembly;
            Title = title;
        }
    }
}
