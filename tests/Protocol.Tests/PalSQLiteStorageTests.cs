/*
 * Writes two rows into a fresh SQLite file, then checks that an equality filter on Name returns
 * just the matching row with its 64-bit Total intact, while an unfiltered read returns both rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PAL.StorageInterface.Interfaces;

public class PalSQLiteStorageTests
{
    [Fact]
    public void SQLiteStorage_GivesBackTheRowsTheFilterTakesWithTheirLongValues()
    {
        // A new file name per run means the table starts empty, so the row counts below hold.
        var storage = Storage.Create(StorageType.SQLITE, Path.Combine(Path.GetTempPath(), $"pal-{Guid.NewGuid():N}.db"));
        Assert.True(storage.CreateTable("counters", new Dictionary<string, Type> { ["Name"] = typeof(string), ["Total"] = typeof(long) }));
        var table = storage.GetTable("counters");
        // 5_000_000_000 is beyond the int range, so it reads back equal only if the column keeps
        // the full long value.
        foreach (var (name, total) in new[] { ("a", 1L), ("b", 5_000_000_000L) })
        {
            var record = storage.CreateRecord(table).Set("Name", name).Set("Total", total);
            // The record is passed as both old and new value; the count of two rows at the end
            // depends on this storing each row.
            storage.UpdateRecord(record, record);
        }

        var filter = new StorageFilter<string> { Key = "Name", Compare = Comparison.EQUAL, Value = "b" };
        var stored = Assert.Single(storage.GetRecord("counters", filter));
        Assert.Equal(5_000_000_000L, stored.Get<long>("Total"));
        Assert.Equal(2, storage.GetRecord("counters").Length);
    }
}
