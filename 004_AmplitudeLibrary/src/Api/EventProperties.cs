/*
 * Empty common base class of the event payload types sent by Amplitude.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AmplitudeLibrary.Api
{
    public class EventProperties
    {
        public EventProperties()
        {
        }
    }
}
