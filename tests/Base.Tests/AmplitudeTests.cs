/*
 * Sends one screen-visit event through an Amplitude client and checks that it is accepted and that
 * it writes an InsertId into the shared ApplicationProperties: the lower-case hex SHA-256 of user
 * id, device id, event type and timestamp.
 */
using System.Security.Cryptography;
using System.Text;
using AmplitudeLibrary;
using AmplitudeLibrary.Api;
using AmplitudeLibrary.Api.App;
using AmplitudeLibrary.AmplitudeExtensions;

namespace Base.Tests;

public class AmplitudeTests
{
    [Fact]
    public async Task Sent_event_is_accepted_and_stamps_the_shared_properties_with_its_insert_id()
    {
        var properties = new ApplicationProperties { UserId = "user", DeviceId = "phone" };
        var amplitude = Amplitude.Initialize("key", null, properties);

        var before = DateTime.Now.AsUtcTimeStamp();
        Assert.True(await amplitude.SendScreenVisitsAsync(new ScreenVisitsEventProperties("ApplianceList")));
        var after = DateTime.Now.AsUtcTimeStamp();

        // Both the before and after timestamps are tried, so a timestamp that changes during the
        // send still matches.
        string Id(ulong t) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("userphone" + AmplitudeConstants.ScreenVisitsEventType + t))).ToLowerInvariant();
        Assert.Contains(properties.InsertId, new[] { Id(before), Id(after) });
        amplitude.Dispose();
    }
}
