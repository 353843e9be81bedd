/*
 * Builds an old-style SQLite ENC database under a fresh root, runs
 * DBUpgradeManager.AssertUpgrade01 on that root, and reopens the file to check the result. The
 * upgrade must find the database where FolderLookUp places it for the same root. The test then
 * checks the new ENC columns, the row count after the upgrade, and the Comment column added to
 * ImportHistory.
 */
using System.IO;
using Drasavo.Data.ENC.SQLDB;
using Microsoft.Data.Sqlite;
using Quamero.Data.ENC.Sqlite;
using Xunit;

namespace Drasavo.Data.Tests.Part017
{
    public class DBUpgradeManagerTests
    {
        [Fact]
        public void UpgradeAddsTheMissingColumnsToAnOldDatabase()
        {
            // Each run gets its own root, so no database from an earlier run is upgraded.
            string root = Directory.CreateTempSubdirectory().FullName;
            // The database folder is taken from FolderLookUp for the same root the upgrade manager
            // is given, so both point at the same enc.db.
            var folders = new FolderLookUp(root);
            Directory.CreateDirectory(folders.DatabaseFolder);
            // Pooling=False lets the file's connection close fully on dispose, instead of being
            // kept in a pool while the upgrade and the check open the file again.
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folders.DatabaseFolder, "enc.db") + ";Pooling=False"))
            {
                connection.Open();
                // These tables lack the columns the upgrade adds. ENC gets two rows, with product
                // type ids 0 and 4.
                foreach (var sql in new[]
                {
                    "CREATE TABLE ENC (ID integer PRIMARY KEY, ProductTypeID integer, CellName nvarchar(255))",
                    "CREATE TABLE ENCFileReference (ID integer PRIMARY KEY, FileName nvarchar(255))",
                    "CREATE TABLE ImportHistory (ID integer PRIMARY KEY, FileReference nvarchar(255))",
                    "CREATE TABLE ProductType (ID integer PRIMARY KEY, Name nvarchar(255))",
                    "CREATE TABLE SchemaChanges (ID integer PRIMARY KEY, SchemaVersion int, SchemaTag nvarchar(255), Description nvarchar(255), SQLScript text, LastUpdate DateTime)",
                    "CREATE TABLE SENC (CellName nvarchar(255) PRIMARY KEY, ID integer)",
                    "INSERT INTO ENC (ID, ProductTypeID, CellName) VALUES (1, 0, 'GB5X01NE'), (2, 4, 'CHART1')"
                })
                    new SqliteCommand(sql, connection).ExecuteNonQuery();
            }

            new DBUpgradeManager(root).AssertUpgrade01();

            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folders.DatabaseFolder, "enc.db") + ";Pooling=False"))
            {
                connection.Open();
                var columns = new System.Collections.Generic.List<string>();
                // Column 1 of each table_info row is the column name.
                using (var reader = new SqliteCommand("pragma table_info(ENC)", connection).ExecuteReader())
                    while (reader.Read()) columns.Add(reader.GetString(1));
                Assert.Contains("S63Code", columns);
                Assert.Contains("BaseCellLocation", columns);
                Assert.Contains("OnBoardEdition", columns);
                Assert.Contains("ReferenceDate", columns);
                // Two rows were inserted before the upgrade and one remains after it.
                Assert.Equal(1L, new SqliteCommand("SELECT COUNT(*) FROM ENC", connection).ExecuteScalar());
                // Counts the table_info rows named Comment, so the result is 1 only if
                // ImportHistory now has that column.
                Assert.Equal(1L, new SqliteCommand("SELECT COUNT(*) FROM pragma_table_info('ImportHistory') WHERE name = 'Comment'", connection).ExecuteScalar());
            }
        }
    }
}
