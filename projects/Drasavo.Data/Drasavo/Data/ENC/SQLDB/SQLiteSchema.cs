/*
 * Holds the DDL for the catalogue database as an ordered array of SQLite statements: one CREATE
 * per table, plus one index. Each statement uses IF NOT EXISTS, so running the set against a
 * database that already has the tables leaves them alone. A table first created with fewer columns
 * therefore keeps that shape, and only a fresh file gets the full layout. ENC points to
 * ProductType by ID, while ENCPermit and SENC are keyed by cell name instead of a numeric ID.
 */
namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// The schema of the ENC catalogue database (enc.db), one table per record class, in the state
    /// that DBUpgradeManager upgrades older databases to (SchemaChanges, SENC and the added ENC
    /// columns included). Every statement keeps existing tables.
    /// </summary>
    public static class SQLiteSchema
    {
        /// <summary>
        /// The index statement has to come after the ENC statement, since SQLite rejects CREATE
        /// INDEX on a table that does not exist yet. Each integer PRIMARY KEY column is SQLite's
        /// rowid alias, so an insert that leaves ID null gets the next row number. The text-keyed
        /// ENCPermit and SENC tables refuse a second row with the same CellName. Declared types
        /// such as nvarchar, DateTime and bool only set the column affinity in SQLite, not a length
        /// or a format.
        /// </summary>
        public static readonly string[] CreateStatements =
        {
            @"CREATE TABLE IF NOT EXISTS [ProductType] (
                [ID] integer PRIMARY KEY, [Name] nvarchar(255) NOT NULL, [ReferenceDate] DateTime)",
            @"CREATE TABLE IF NOT EXISTS [ENC] (
                [ID] integer PRIMARY KEY, [ProductTypeID] integer REFERENCES [ProductType]([ID]),
                [CellName] nvarchar(255) NOT NULL, [DataServer] nvarchar(255), [BaseCellFileReference] nvarchar(255),
                [Edition] int, [IssueDate] DateTime, [OnBoardEdition] int, [OnBoardIssueDate] DateTime,
                [LastUpdateDate] DateTime, [LastUpdateNumber] int, [Title] nvarchar(255), [UsageBand] int,
                [NLat] real, [SLat] real, [ELong] real, [WLong] real, [Geom] blob, [CompiledToSENC] int,
                [LastUpdateNumberApplied] int, [FileSize] integer, [FileName] nvarchar(255),
                [S63Status] nvarchar(255), [S63Code] int, [ProducerCode] nvarchar(255), [ServiceLevel] int,
                [IsCompressed] bool, [IsEncrypted] bool, [BaseCellUpdateNumber] int,
                [PreviousEditionLatestUpdateNuber] int, [BaseCellLocation] nvarchar(255),
                [CancelledCellReplacements] nvarchar(255), [IssuingAuthority] int, [ReferenceDate] DateTime)",
            @"CREATE INDEX IF NOT EXISTS [IX_ENC_CellName] ON [ENC] ([CellName])",
            @"CREATE TABLE IF NOT EXISTS [ENCFileReference] (
                [ID] integer PRIMARY KEY, [ENCID] integer, [ProductTypeID] integer, [DataServer] nvarchar(255),
                [CellName] nvarchar(255), [Volume] nvarchar(255), [FileName] nvarchar(255), [FilePath] nvarchar(512),
                [NLat] real, [ELong] real, [SLat] real, [WLong] real, [Comment] nvarchar(255), [CompiledToSENC] int,
                [CRC] nvarchar(16), [FileSize] integer, [S63Code] int)",
            @"CREATE TABLE IF NOT EXISTS [ENCPermit] (
                [CellName] nvarchar(255) PRIMARY KEY, [PermitString] nvarchar(255), [ExpiryDate] DateTime,
                [DataServer] nvarchar(255), [LastUpdate] DateTime, [ProductTypeID] integer)",
            @"CREATE TABLE IF NOT EXISTS [ImportHistory] (
                [ID] integer PRIMARY KEY, [ProductTypeID] integer, [IssueDate] DateTime, [LastUpdate] DateTime,
                [FileReference] nvarchar(255), [Comment] nvarchar(255))",
            @"CREATE TABLE IF NOT EXISTS [ENCAccessLog] (
                [ID] integer PRIMARY KEY, [ENCID] integer, [AccessCount] int, [AccessType] int,
                [AccessDate] DateTime, [LastUpdate] DateTime)",
            @"CREATE TABLE IF NOT EXISTS [FolderLookup] (
                [ID] integer PRIMARY KEY, [ProductTypeID] integer, [Folder] nvarchar(512))",
            @"CREATE TABLE IF NOT EXISTS [SENC] (
                [CellName] nvarchar(255) PRIMARY KEY, [ID] integer)",
            @"CREATE TABLE IF NOT EXISTS [SchemaChanges] (
                [ID] integer PRIMARY KEY, [SchemaVersion] int, [SchemaTag] nvarchar(255),
                [Description] nvarchar(255), [SQLScript] text, [LastUpdate] DateTime)"
        };
    }
}
