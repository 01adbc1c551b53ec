/*
 * Exercises the key chain over an SQLite-backed IO cache. ChainWithRootKey imports one root key
 * for a fixed device id. The tests create user keys under that root, apply a block-user
 * notification read by SignedReader, and delete the root. Removals are observed through
 * OnKeyRemoved, which receives the set of key ids removed in each step. Notification builds the
 * raw stream the reader parses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PAL.StorageInterface.Interfaces;
using SAL.BlueConnect.API.Devices.Config;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Signed;

namespace Protocol.Tests;

public class KeyChainTests
{
    /// <summary>
    /// Fixed device id shared by both tests; the serial number given to DeviceExchange is derived
    /// from it by KeyChain.
    /// </summary>
    private static readonly Guid DeviceId = new Guid(new byte[] { 42, 0, 0, 0, 0, 0, 0, 0, 2, 0x11, 0, 0, 0, 0, 0, 0 });

    /// <summary>
    /// Key chain over a fresh SQLite database, as the apps set it up, holding root key 1 of the device.
    /// </summary>
    private static (KeyChain chain, IOCache cache) ChainWithRootKey()
    {
        var path = Path.Combine(Path.GetTempPath(), $"keys-{Guid.NewGuid():N}.db");
        var cache = new IOCache(Storage.Create(StorageType.SQLITE, path), null, 1);
        var chain = new KeyChain(cache, null, null);
        // The imported key data is the 32 bytes 1 to 32, so every run starts from the same root
        // key.
        var device = new DeviceExchange(DeviceId, KeyChain.DeviceSerialNoFromDeviceId(DeviceId), 2, 0x11, 42);
        device.AddKey(new KeyExchange
        {
            KeyType = (int)KeyType.ROOT_KEY,
            KeyId = RootKey.KeyIdToGuid(1).ToString(),
            CreationDate = DateTime.Now,
            KeyData = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray(),
            KeyState = (int)KeyState.KEY_IS_VALID
        });
        var exchange = new KeyChainExchange();
        exchange.AddDeviceExchange(device);
        chain.ImportKeys(exchange);
        return (chain, cache);
    }

    [Fact]
    public void UserKeysAreAddedUnderTheNextUserIdAndSignedByTheRoot()
    {
        var (chain, _) = ChainWithRootKey();

        // Both keys are created under root key 1 with a validity that began a day earlier; Result
        // blocks until the key exists.
        var first = (UserKey)chain.CreateUserKey(DeviceId, 1, DateTime.Now.AddDays(-1), DateTime.MaxValue).Result;
        var second = (UserKey)chain.CreateUserKey(DeviceId, 1, DateTime.Now.AddDays(-1), DateTime.MaxValue).Result;

        // User ids are handed out in sequence under the root, 1 then 2.
        Assert.Equal(new byte[] { 1, 2 }, new[] { first.UserID, second.UserID });
        Assert.Equal(UserKey.KeyIdsToGuid(1, 2), second.Id);
        Assert.Equal(32, second.Data.Length);
        Assert.NotEqual(first.Data, second.Data);
        // Three keys: the imported root plus the two new user keys.
        Assert.Equal(3, chain.KeysByDeviceID(DeviceId).Count);
        // The root key ranks before the user keys.
        Assert.Equal(KeyType.ROOT_KEY, chain.MostPermittedKeyOfDevice(DeviceId).Type);
    }

    [Fact]
    public void BlockNotificationRemovesTheUserKeyAndRemovingTheRootTakesItsKeys()
    {
        var (chain, cache) = ChainWithRootKey();
        var blocked = chain.CreateUserKey(DeviceId, 1, DateTime.Now, DateTime.MaxValue).Result;
        var kept = chain.CreateUserKey(DeviceId, 1, DateTime.Now, DateTime.MaxValue).Result;
        var removed = new List<ISet<Guid>>();
        // Each removal step adds one set, so the test can check exactly what a single step
        // removed.
        chain.OnKeyRemoved += (device, ids) => removed.Add(ids);

        // The device reports user 1 of root 1 blocked: root id, user id, then padding.
        var payload = new byte[] { 1, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
        // The reader only needs the device's id, so a device with nothing but an id stands in for
        // the sender.
        var state = new SignedReader(cache).ReadPackage(new IdOnlyDevice(DeviceId), Notification(SignedNotificationType.BLOCK_USER, payload));

        Assert.True(state.LastResponsePackageReceived);
        // Only the first user key is removed, because the payload names user 1.
        Assert.Equal(new[] { blocked.Id }, removed.Single());
        // A lookup of a removed key returns AuthenticationKey.Empty rather than null.
        Assert.Equal(AuthenticationKey.Empty, chain.KeyById(blocked.Id, DeviceId));

        chain.DeleteKeyById(RootKey.KeyIdToGuid(1), DeviceId);

        // Deleting the root removes it and the remaining user key in one step, reported as a
        // single set.
        Assert.Equal(new HashSet<Guid> { RootKey.KeyIdToGuid(1), kept.Id }, removed.Last());
        Assert.Empty(chain.KeysByDeviceID(DeviceId));
    }

    /// <summary>
    /// Writes the layout the reader parses: an 8-byte challenge (zeros when none is given), the
    /// type as a 16-bit value, the payload length as a 16-bit value, then the payload, all
    /// little-endian through BinaryWriter. The 10-byte block payload gives 8 + 2 + 2 + 10 = 22
    /// bytes. The stream is rewound so reading starts at the challenge.
    /// </summary>
    internal static MemoryStream Notification(SignedNotificationType type, byte[] payload, byte[] challenge = null)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(challenge ?? new byte[8]);
        writer.Write((ushort)type);
        writer.Write((ushort)payload.Length);
        writer.Write(payload);
        stream.Position = 0;
        return stream;
    }
}
