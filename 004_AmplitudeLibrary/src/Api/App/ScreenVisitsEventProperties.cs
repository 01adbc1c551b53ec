/*
 * Holds one visited screen name; its only constructor requires that name.
 */
namespace AmplitudeLibrary.Api.App
{
    public class ScreenVisitsEventProperties : EventProperties
    {
        public string ScreenVisit { get; set; }

        public ScreenVisitsEventProperties(string screen)
        {
            ScreenVisit = screen;
        }
    }
}
