/*
 * Finds asset paths asynchronously, either every asset of one type or the full path of one named
 * file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.IO.Assets
{
    public interface IAssetSeekerService
    {
        Task<IEnumerable<string>> FindAllAssetsOfTypeAsync(AssetType type);

        Task<string> FullPathForFile(string filename, AssetType type = AssetType.All);
    }
}
