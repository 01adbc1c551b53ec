/*
 * Tests the record API of the in-memory storage. A table is created, a row is inserted by updating
 * a record with itself, then the row is updated through a selector record and deleted by matching
 * a column value.
 */
using System;
using System.Collections.Generic;
using PAL.StorageInterface.Interfaces;

public class PalCachedStorageTests
{
    [Fact]
    public void CachedStorage_InsertsUpdatesByMatchingValuesAndDeletes()
    {
        var storage = Storage.Create(StorageType.MEMORY);
        Assert.True(storage.CreateTable("keys", new Dictionary<string, Type> { ["KeyID"] = typeof(string), ["State"] = typeof(int) }));
        var table = storage.GetTable("keys");
        var rowId = Guid.NewGuid();

        var record = storage.CreateRecord(table).Set(Storage.RowIdColumn, rowId).Set("KeyID", "k1").Set("State", 1);
        // An update whose selector matches no stored row stores the record, so this call works as
        // an insert.
        storage.UpdateRecord(record, record);
        Assert.True(storage.HasRowId("keys", rowId));

        // a record holding only the row id as text selects the stored row
        var selector = storage.CreateRecord(table).Set(Storage.RowIdColumn, rowId.ToString());
        // The new values set only State, so KeyID keeps "k1".
        storage.UpdateRecord(selector, storage.CreateRecord(table).Set("State", 2));
        var stored = Assert.Single(storage.GetRecord("keys"));
        Assert.Equal(("k1", 2), (stored.GetString("KeyID"), stored.GetInt("State")));

        // Deleting with values that match no row returns false and leaves the table as it was.
        Assert.False(storage.DeleteRecord(storage.CreateRecord(table).Set("KeyID", "other")));
        Assert.True(storage.DeleteRecord(storage.CreateRecord(table).Set("KeyID", "k1")));
        Assert.Empty(storage.GetRecord("keys"));
    }
}
