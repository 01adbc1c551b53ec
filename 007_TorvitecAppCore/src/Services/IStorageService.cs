/*
 * Component set up through the IoC provider that can asynchronously delete everything it stores.
 */
using Torvitec.App.Core.Setups;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    public interface IStorageService : IComponentSetup
    {
        Task DeleteAll();
    }
}
