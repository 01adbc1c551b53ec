/*
 * Stores a StoredCounter in a temporary database through DynamicStorageManager, and writes it
 * again with the same RowID so the row is replaced. It then reads the row back through a second
 * manager and removes it. StoredCounter's properties become the stored fields, including a string
 * array, and RowID identifies the row.
 */
using System;
using System.Linq;
using SAL.DynamicStorage;

namespace Protocol.Tests;

public class StoredCounter : IStorageObject
{
    public string DeviceId { get; set; }
    public int RootId { get; set; }
    public string[] Names { get; set; }
    public Guid RowID { get; set; }
}

public class DynamicStorageTests
{
    [Fact]
    public void ObjectsRoundTripAndAreReplacedAndRemovedByRowId()
    {
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"dyn-{Guid.NewGuid():N}.db");
        var manager = new DynamicStorageManager<StoredCounter>(DynamicStorageSettings.Database, path);
        var entry = new StoredCounter { DeviceId = "dev", RootId = 3, Names = new[] { "a", "b" }, RowID = Guid.NewGuid() };

        manager.Set(entry);
        entry.RootId = 4;
        // Same RowID, so this second Set replaces the row instead of adding one; Assert.Single
        // below checks that.
        manager.Set(entry);

        // A second manager on the same database reads what the first one wrote.
        var read = new DynamicStorageManager<StoredCounter>(DynamicStorageSettings.Database, path).Get();
        var stored = Assert.Single(read);
        Assert.Equal(("dev", 4, entry.RowID), (stored.DeviceId, stored.RootId, stored.RowID));
        Assert.Equal(new[] { "a", "b" }, stored.Names);

        // Removed through the first manager, whose own HasRowId and Get then no longer see the
        // row.
        Assert.True(manager.Remove(ref stored));
        Assert.False(manager.HasRowId(entry.RowID));
        Assert.Empty(manager.Get());
    }
}
