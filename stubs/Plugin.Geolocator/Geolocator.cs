// Stand-in for Plugin.Geolocator (CrossGeolocator): a plain host. It has no location service to
// switch off, so geolocation answers enabled (the answer that lets the code run).
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationEnabled { get; }
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public bool IsGeolocationEnabled => true;
    }
}
