/*
 * Holds no state or behaviour beyond a parameterless constructor.
 */
namespace Torvitec.BleApp.Android.Services
{
    public class AndroidWearOsService
    {
        public AndroidWearOsService()
        {

        }
    }
}
