using System.Collections.Generic;

namespace Torvitec.App.Core.LicenseModel
{
    /// <summary>
    /// The packages of an overview, in the order they were read.
    /// </summary>
    public class PackageInfoOverviewCollection : List<PackageInfo>
    {
        public PackageInfoOverviewCollection()
        {
        }

        public PackageInfoOverviewCollection(IEnumerable<PackageInfo> packages) : base(packages)
        {
        }
    }
}
