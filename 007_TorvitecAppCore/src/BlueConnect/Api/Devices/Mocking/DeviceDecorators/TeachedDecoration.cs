/*
 * Wraps a mock device so that it reports itself as teached from construction onward.
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators
{
    public class TeachedDecoration
        : MockDecoration
    {
        public TeachedDecoration(IMockDevice device) : base(device)
        {
            IsTeached = true;
        }
    }
}
