/*
 * Tests the signed IO path against an IOCache built on in-memory storage and seeded with a known
 * challenge. The writer test joins the recorded chunks back into one frame, reads its header
 * fields in order and recomputes the HMAC-SHA256 over the signed bytes plus the challenge. The
 * reader tests feed notifications built by KeyChainTests.Notification and check the returned state
 * and the cache fields they fill. The last test watches the BlueControl router context for a
 * trigger when the cache's NotificationsEnabled changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PAL.RemoteDevices;
using PAL.StorageInterface.Interfaces;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Router;
using SAL.BlueConnect.IO.Signed;

namespace Protocol.Tests;

public class SignedIoTests
{
    /// <summary>
    /// This is the cache's starting challenge; the writer test appends it to the signed bytes, so
    /// the expected signature is tied to this value.
    /// </summary>
    private static readonly byte[] Challenge = { 1, 2, 3, 4, 5, 6, 7, 8 };

    /// <summary>
    /// Each test builds its own cache, so a challenge replaced by a reader test does not carry into
    /// another test.
    /// </summary>
    private static IOCache NewCache() => new IOCache(Storage.Create(StorageType.MEMORY), null, 1) { Challenge = Challenge };

    [Fact]
    public void ChannelCommandIsFramedSignedWithTheChallengeAndSentIn20ByteChunks()
    {
        var cache = NewCache();
        var keyData = Enumerable.Repeat((byte)0x5A, 32).ToArray();
        var validFrom = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var key = new UserKey(new KeyInfo(), DateTime.Now, keyData, (ushort)7, validFrom, DateTime.MaxValue, 3);
        var stream = new RecordingStream();

        Assert.True(new SignedWriter(cache).WriteNotification(RemoteDevice.Empty, stream, DeviceAction.CHANNEL_1, new DeviceCommand(DeviceAction.CHANNEL_1) { Key = key }));

        // The frame is 58 bytes long (see the length field below), so 20-byte chunks give 20 + 20
        // + 18.
        Assert.Equal(new[] { 20, 20, 18 }, stream.Chunks.Select(c => c.Length));
        var frame = stream.Chunks.SelectMany(c => c).ToArray();
        var reader = new BinaryReader(new MemoryStream(frame));
        Assert.Equal(0x01, reader.ReadByte());                 // signed IO
        Assert.Equal(58, reader.ReadUInt16());                 // whole frame
        Assert.Equal(7, reader.ReadUInt16());                  // root id
        Assert.Equal(0x0111, reader.ReadUInt16());             // channel 1, user key bit
        // 55 is the frame length minus the first three bytes: 23 signed bytes plus a 32-byte HMAC.
        Assert.Equal(55, reader.ReadUInt16());                 // command with signature
        Assert.Equal(3, reader.ReadByte());                    // user id
        // validFrom is written as Unix seconds, and DateTime.MaxValue as the end of validity
        // becomes ulong.MaxValue.
        Assert.Equal(1704067200UL, reader.ReadUInt64());       // valid from, seconds since 1970
        Assert.Equal(ulong.MaxValue, reader.ReadUInt64());     // open end
        // Bytes 3 to 25 are root id, channel, command length, user id and both validity times
        // (2+2+2+1+8+8 = 23); the challenge is added after them before hashing.
        var signed = frame.Skip(3).Take(23).Concat(Challenge).ToArray();
        Assert.Equal(new HMACSHA256(keyData).ComputeHash(signed), reader.ReadBytes(32));
    }

    [Fact]
    public void CommandOfAnotherIoServiceIsNotWritten()
    {
        var stream = new RecordingStream();
        // An action outside this IO service makes the writer return false without writing a single
        // chunk.
        Assert.False(new SignedWriter(NewCache()).WriteNotification(RemoteDevice.Empty, stream, DeviceAction.SET_REGISTER_KEY, new DeviceCommand(DeviceAction.SET_REGISTER_KEY)));
        Assert.Empty(stream.Chunks);
    }

    [Fact]
    public void ClockNotificationIsReadIntoTheCacheWithItsChallenge()
    {
        var cache = NewCache();
        var challenge = new byte[] { 9, 9, 9, 9, 9, 9, 9, 9 };
        // A 10-byte payload: the 8-byte device time followed by the 2-byte UTC offset.
        var payload = BitConverter.GetBytes(1704067200UL).Concat(BitConverter.GetBytes((short)60)).ToArray();

        var state = new SignedReader(cache).ReadPackage(RemoteDevice.Empty, KeyChainTests.Notification(SignedNotificationType.CLOCKDATA_TIMEZONE, payload, challenge));

        Assert.True(state.LastResponsePackageReceived);
        Assert.False(state.SequenceErrorReceived);
        Assert.Equal((1704067200UL, (short)60), (cache.DeviceTime, cache.DeviceTimeUtcOffset));
        // The challenge carried by the notification replaces the one the cache started with.
        Assert.Equal(challenge, cache.Challenge);
    }

    [Fact]
    public void SoftwareVersionOfFourteenBytesIsReadIntoTheCache()
    {
        var cache = NewCache();
        var payload = System.Text.Encoding.ASCII.GetBytes("V1.02.03 B0042");

        var state = new SignedReader(cache).ReadPackage(RemoteDevice.Empty, KeyChainTests.Notification(SignedNotificationType.SOFTWARE_VERSION, payload));

        Assert.True(state.LastResponsePackageReceived);
        Assert.Equal("V1.02.03 B0042", cache.SoftwareVersionForDevice);
    }

    [Fact]
    public void ErrorNotificationCancelsTheSequenceWithItsCode()
    {
        var state = new SignedReader(NewCache()).ReadPackage(RemoteDevice.Empty, KeyChainTests.Notification(SignedNotificationType.USER_OR_OTK_INVALID, new byte[0]));

        Assert.True(state.SequenceErrorReceived);
        Assert.Equal(0xff03, state.ResponseError.Code);
    }

    [Fact]
    public void BlueControlRouterRaisesNotificationsEnabledOnlyWhenTheyAreTurnedOn()
    {
        var cache = NewCache();
        var triggers = new List<object>();
        var context = new IORouterBlueControlContext { SystemCache = cache };
        context.OnTrigger += (_, trigger) => triggers.Add(trigger);

        // The handler is attached first; switching on then off records a single trigger, so
        // switching off raises none.
        cache.NotificationsEnabled = true;
        cache.NotificationsEnabled = false;

        Assert.Equal(new object[] { IORouterBlueControlContext.TRIGGER_NOTIFICATION_ON_BLUECONTROL }, triggers);
    }
}
