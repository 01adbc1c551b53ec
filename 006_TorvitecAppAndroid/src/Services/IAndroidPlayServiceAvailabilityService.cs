/*
 * Contract with a single query that returns whether Play services are available.
 */
namespace Torvitec.App.Android.Services
{
    public interface IAndroidPlayServiceAvailabilityService
    {
        bool IsPlayServiceAvailable();
    }
}
