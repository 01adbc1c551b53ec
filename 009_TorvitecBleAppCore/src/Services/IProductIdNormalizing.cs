/*
 * Maps a product id string to its normalized form.
 */
namespace Torvitec.BleApp.Core.Services
{
    public interface IProductIdNormalizing
    {
        string NormalizeProductId(string id);
    }
}
