using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Core.Messages
{
    /// <summary>
    /// Published when the location services of the phone are switched on or off.
    /// </summary>
    public class LocationServiceAvailabilityChangedMessage : MvxMessage
    {
        public LocationServiceAvailabilityChangedMessage(object sender) : base(sender)
        {
        }
    }
}
