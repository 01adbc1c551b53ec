/*
 * Checks the SQLite database manager against real files in the temp folder or the working folder.
 * It creates a table from a column type map, then inserts, updates, selects and deletes through
 * statements the manager generates, and finally closes the connection by path. CreateDbManager
 * returns a manager that GetSQLiteDbManager finds again by the same path, and CloseConnection
 * takes that path too. Each test uses a file name with a new GUID, so tests do not share a
 * database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using HAL.DbManager.Interfaces;

public class DbManagerTests
{
    [Fact]
    public void SQLiteManager_RoundTripsARowThroughItsOwnStatements()
    {
        var path = Path.Combine(Path.GetTempPath(), "hal-" + Guid.NewGuid() + ".db");
        var db = DbManager.CreateDbManager(DbManagerType.SQLite, path, "storage_master");
        Assert.Equal(ConnectionState.OPEN, db.ConnectionState);
        Assert.Same(db, DbManager.GetSQLiteDbManager(path));

        // Only RowID is the primary key, so it is reported as the sole primary column, at index 0.
        Assert.True(db.CreateTable("keys", new Dictionary<string, DbValueType>
        {
            ["RowID"] = DbValueType.PrimaryKeyValue, ["Name"] = DbValueType.StringValue,
            ["Count"] = DbValueType.IntValue, ["Data"] = DbValueType.BlobValue,
        }));
        Assert.True(db.hasTable("keys"));
        Assert.Equal(new List<string> { "RowID" }, db.GetPrimaryColumnNamesForTable("keys"));
        Assert.Equal(new List<int> { 0 }, db.GetPrimaryColumnIndexesforTable("keys"));
        // The quote in the name has to survive the generated insert, and the int and the blob
        // travel as their own types.
        Assert.Equal(1, db.GenerateAndExecuteInsertStatement("keys", new Dictionary<string, DbValue>
        {
            ["RowID"] = db.CreateDbValue("a"), ["Name"] = db.CreateDbValue("O'Brien"),
            ["Count"] = db.CreateDbValue(3), ["Data"] = db.CreateDbValue(new byte[] { 1, 2 }),
        }));
        var where = new Dictionary<string, DbValue> { ["RowID"] = db.CreateDbValue("a") };
        // The update changes Count from 3 to 4 in the one row matching RowID a, and reports 1.
        Assert.Equal(1, db.GenerateAndExecuteUpdateStatement("keys", new Dictionary<string, DbValue> { ["Count"] = db.CreateDbValue(4) }, where));

        // a second row with the same key is refused, and the database still closes at the end
        Assert.Equal(0, db.GenerateAndExecuteInsertStatement("keys", new Dictionary<string, DbValue> { ["RowID"] = db.CreateDbValue("a") }));
        // a failing statement reports -1 and releases the connection for the next one
        Assert.Equal(-1, db.ExecuteStatement("INSERT INTO missing VALUES (1)"));

        // A star selects every column. The single row read back shows the updated Count of 4 and
        // the other values as inserted.
        var selectAll = db.GenerateSelectStatement("keys", new List<string> { "*" });
        var row = Assert.Single(db.ArrayDictForSql(selectAll));
        Assert.Equal("O'Brien", row["Name"].GetValue<string>());
        Assert.Equal(4, row["Count"].GetValue<int>());
        Assert.Equal(new byte[] { 1, 2 }, row["Data"].GetValue<byte[]>());

        // The delete reuses the same RowID condition and removes the only row, so the select then
        // returns nothing.
        Assert.Equal(1, db.ExecuteStatement(db.GenerateDeleteStatement("keys", where)));
        Assert.Empty(db.ArrayDictForSql(selectAll));
        Assert.True(DbManager.CloseConnection(path));
        Assert.Equal(ConnectionState.CLOSED, db.ConnectionState);
    }

    [Fact]
    public void SQLiteManager_OpensABareFileNameInTheCurrentFolder()
    {
        // A bare name has no folder, so the file is made in the current directory and deleted
        // after closing.
        var path = "hal-" + Guid.NewGuid() + ".db";
        var db = DbManager.CreateDbManager(DbManagerType.SQLite, path, "storage_master");
        Assert.Equal(ConnectionState.OPEN, db.ConnectionState);
        Assert.True(DbManager.CloseConnection(path));
        File.Delete(path);
    }

    [Fact]
    public void SQLiteManager_WritesADoubleWithAPointWhateverTheCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // German culture formats 1.5 as 1,5, which in SQL text would read as two values. Setting
        // it shows the statement is written with a point, and the finally block restores the
        // previous culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var path = Path.Combine(Path.GetTempPath(), "hal-" + Guid.NewGuid() + ".db");
            var db = DbManager.CreateDbManager(DbManagerType.SQLite, path, "storage_master");
            Assert.True(db.CreateTable("amounts", new Dictionary<string, DbValueType> { ["RowID"] = DbValueType.PrimaryKeyValue, ["Amount"] = DbValueType.DoubleValue }));
            Assert.Equal(1, db.ExecuteStatement(db.GenerateInsertStatement("amounts", new Dictionary<string, DbValue>
            {
                ["RowID"] = db.CreateDbValue("a"), ["Amount"] = db.CreateDbValue(1.5),
            }, true)));
            var row = Assert.Single(db.ArrayDictForSql(db.GenerateSelectStatement("amounts", new List<string> { "*" })));
            Assert.Equal(1.5, row["Amount"].GetValue<double>());
            Assert.True(DbManager.CloseConnection(path));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
