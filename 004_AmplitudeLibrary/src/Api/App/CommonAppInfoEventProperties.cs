/*
 * Payload whose only field is a Login flag, sent as CommonAppInfos.
 */
namespace AmplitudeLibrary.Api.App
{
    public class CommonAppInfoEventProperties : EventProperties
    {
        public bool Login { get; set; }

        public CommonAppInfoEventProperties()
        {
        }
    }
}
