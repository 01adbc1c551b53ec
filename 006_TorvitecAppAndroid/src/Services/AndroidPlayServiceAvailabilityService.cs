/*
 * Checks whether Google Play services can be used on this device and writes the outcome to the
 * console with an FCM prefix. Any result other than Success returns false. The log separates
 * errors the user could resolve, which print the library's error text, from those that cannot be
 * resolved.
 */
using System;
using Android.App;
using Android.Gms.Common;

namespace Torvitec.App.Android.Services
{
    /// <inheritdoc cref="IAndroidPlayServiceAvailabilityService"/>
    public class AndroidPlayServiceAvailabilityService : IAndroidPlayServiceAvailabilityService
    {
        /// <inheritdoc />
        public bool IsPlayServiceAvailable()
        {
            var result = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);
            if (result != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(result))
                {
                    Console.WriteLine($"FCM, GoogleApiAvailability = {GoogleApiAvailability.Instance.GetErrorString(result)}");
                }
                else
                {
                    Console.WriteLine($"FCM, GoogleApiAvailability = This device is not supported");
                }
                // Resolvable errors also return false, and no resolution prompt is shown.
                return false;
            }
            else
            {
                Console.WriteLine($"FCM, GoogleApiAvailability = Google Play Services is available.");
                return true;
            }
        }
    }
}
