/*
 * Declares an asynchronous wearable discovery call and a parameterless message send.
 */
using System.Threading.Tasks;

namespace Torvitec.BleApp.Android.Services
{
	public interface IAndroidWearOsService
	{
        Task DiscoverWearablesAsync();

        void SendMessage();
    }
}
