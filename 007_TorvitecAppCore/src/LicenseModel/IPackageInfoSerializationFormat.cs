/*
 * Declares a factory for the readers and writers of one format, covering both single package files
 * and the grouped overview.
 */
using System.Collections.Generic;

namespace Torvitec.App.Core.LicenseModel
{
    public interface IPackageInfoSerializationFormat
    {
        IFileWriter<PackageInfo> NewPackageInfoWriter();
        IFileWriter<IEnumerable<PackageInfo>> NewOverviewWriter();
        IFileReader<PackageInfo> NewPackageInfoReader();
        IFileReader<PackageInfoOverviewCollection> NewOverviewReader();
    }
}
