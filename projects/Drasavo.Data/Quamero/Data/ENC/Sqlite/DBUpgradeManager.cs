/*
 * Brings the SQLite file enc.db, found in the database folder that FolderLookUp derives from
 * Folder, up to the expected schema, and replays a pending recovery script. AssertUpgrade01 probes
 * the schema with TableExists and ColumnExists and, for each table or column that is missing, runs
 * an embedded upgrade script or ALTER statements through RunSQL. Every helper builds its own
 * connection from CreateSqlConnection and closes it when done, so no connection is shared between
 * calls. Errors in the probes are swallowed and read as "missing"; errors in RunSQL and in the
 * public methods go to ExceptionHandler instead of being thrown.
 */
using Drasavo.Data.General;
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Quamero.Data.ENC.Sqlite
{
    public class DBUpgradeManager
    {
        /// <summary>
        /// Base folder handed to FolderLookUp. The database folder is derived from it again on each
        /// call rather than cached.
        /// </summary>
        public string Folder { get; private set; }
        public DBUpgradeManager(string folder)
        {
            Folder = folder;
        }

        /// <summary>
        /// Returns a new connection that is not yet open; the caller opens, closes and disposes it.
        /// </summary>
        private SqliteConnection CreateSqlConnection()
        {
            Drasavo.Data.ENC.SQLDB.FolderLookUp lookup = new Drasavo.Data.ENC.SQLDB.FolderLookUp(Folder);
            string connectionString = string.Format(@"data source={0}", Path.Combine(lookup.DatabaseFolder, "enc.db"));
            return new SqliteConnection(connectionString);

        }

        /// <summary>
        /// Reads every table name from sqlite_master and compares each one without regard to case,
        /// stopping at the first match. Any exception while opening or reading leaves the result
        /// false.
        /// </summary>
        private bool TableExists(string tableName)
        {
            bool exists = false;
            string sql = @"SELECT name FROM sqlite_master WHERE type = 'table' ";
            SqliteConnection conn = CreateSqlConnection();
            SqliteCommand cmd = new SqliteCommand(sql, conn);

            try
            {
                conn.Open();
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        // Column 0 of the query is the table name.
                        if (string.Equals(r[0].ToString(), tableName, StringComparison.OrdinalIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
            return exists;
        }

        private bool ColumnExists(string tableName, string columnName)
        {
            bool exists = false;
            // The table name is wrapped in double quotes, with inner quotes doubled, so it reads
            // as one identifier; a null name becomes an empty string.
            string sql = string.Format("pragma table_info(\"{0}\")", (tableName ?? string.Empty).Replace("\"", "\"\""));
            SqliteConnection conn = CreateSqlConnection();
            SqliteCommand cmd = new SqliteCommand(sql, conn);

            try
            {
                conn.Open();
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        if (string.Equals(r[1].ToString(), columnName, StringComparison.OrdinalIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return exists;
        }

        /// <summary>
        /// Each step has its own existence check, so repeated calls add only what is still missing.
        /// Steps run in order, so SchemaChanges is checked first, before upgrade 2 writes its
        /// history row into it.
        /// </summary>
        public void AssertUpgrade01()
        {
            try
            {
                if (! TableExists("SchemaChanges"))
                {
                    RunUpgradeScript(1, "Upgrade01", "Upgrade includes the SchemaChanges table");
                }

                string sql;
                if (!ColumnExists("ENC", "S63Status"))
                {
                    sql = "AlTER TABLE [ENC] ADD COLUMN [S63Status] nvarchar(255)";
                    RunSQL(sql);
                }

                // The S63Code probe gates three new columns and two deletes, so the deletes run
                // only on the pass that adds S63Code.
                if (!ColumnExists("ENC", "S63Code"))
                {
                    sql = "AlTER TABLE [ENC] ADD COLUMN [S63Code] int;";
                    RunSQL(sql);
                    sql = "AlTER TABLE [ENC] ADD COLUMN [ProducerCode] nvarchar(255)";
                    RunSQL(sql);
                    sql = "AlTER TABLE [ENC] ADD COLUMN [ServiceLevel] int;";
                    RunSQL(sql);
                    sql = "delete from ProductType where name = 'Chart1'";
                    RunSQL(sql);
                    sql = "delete from ENC where ProducttypeID = 4";
                    RunSQL(sql);
                }

                if (!ColumnExists("ENCFileReference", "S63Code"))
                {
                    sql = "AlTER TABLE [ENCFileReference] ADD COLUMN [S63Code] int;";
                    RunSQL(sql);
                }


                // The six statements are sent as one command text. IsCompressed is the only probe,
                // so if it exists the other five are taken to exist as well.
                if (!ColumnExists("ENC", "IsCompressed"))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("AlTER TABLE [ENC] ADD COLUMN [IsCompressed] bool;");
                    sb.AppendLine("AlTER TABLE [ENC] ADD COLUMN [IsEncrypted] bool;");
                    sb.AppendLine("AlTER TABLE [ENC] ADD COLUMN [BaseCellUpdateNumber] int;");
                    sb.AppendLine("AlTER TABLE [ENC] ADD COLUMN [PreviousEditionLatestUpdateNuber] int;");
                    sb.AppendLine("AlTER TABLE [ENC] ADD COLUMN [BaseCellLocation] nvarchar(255);");
                    sb.AppendLine("AlTER TABLE [ENC] ADD COLUMN [CancelledCellReplacements] nvarchar(255);");
                    sql = sb.ToString();
                    RunSQL(sql);
                }

                // Also checked on its own, so a database that has IsCompressed but lacks
                // BaseCellLocation still gets the column; after the batch above has added it, this
                // step does nothing.
                if (!ColumnExists("ENC", "BaseCellLocation"))
                {
                    sql = "AlTER TABLE [ENC] ADD COLUMN [BaseCellLocation] nvarchar(255);";
                    RunSQL(sql);
                }

                if (!ColumnExists("ImportHistory", "Comment")){
                    sql = "ALTER TABLE [ImportHistory] ADD COLUMN [Comment] nvarchar(255);";
                    RunSQL(sql);
                }

                // Upgrade 2 runs only when the SENC table is absent.
                if (!TableExists("SENC"))
                {
                    RunUpgradeScript(2, "Upgrade02", "Upgrade includes the SENC Index");
                }

                // OnBoardEdition alone decides whether all three columns are added.
                if (!ColumnExists("ENC", "OnBoardEdition"))
                {
                    sql = "ALTER TABLE [ENC] ADD COLUMN [OnBoardEdition] int;";
                    RunSQL(sql);

                    sql = "ALTER TABLE [ENC] ADD COLUMN [OnBoardIssueDate] DateTime;";
                    RunSQL(sql);

                    sql = "ALTER TABLE [ENC] ADD COLUMN [IssuingAuthority] int;";
                    RunSQL(sql);

                }

                if (!ColumnExists("ENC", "ReferenceDate"))
                {
                    sql = "ALTER TABLE [ENC] ADD COLUMN [ReferenceDate] DateTime;";
                    RunSQL(sql);

                }

            }
            catch (Exception ex)
            {
                // RunSQL handles its own errors, so only exceptions from other code reach this
                // point. Such an exception skips the remaining steps and is passed to
                // ExceptionHandler; the caller sees no exception.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Replays RecoveryScripts/encdb.sql under the database folder one line at a time, then
        /// deletes it so it runs only once.
        /// </summary>
        public void RunRecoveryScripts()
        {
            try
            {
                Drasavo.Data.ENC.SQLDB.FolderLookUp lookup = new Drasavo.Data.ENC.SQLDB.FolderLookUp(Folder);
                string scriptfolder;
                string script;

                try
                {

                    // Remove the misspelled recovery script folder
                    string DudRecovewyScripts = Path.Combine(lookup.DatabaseFolder, "ReoveryScrips");
                    if (Directory.Exists(DudRecovewyScripts)){
                        // Without the recursive flag, Directory.Delete removes only an empty
                        // folder; any failure is ignored by the empty catch below.
                        Directory.Delete(DudRecovewyScripts);
                    }
                } 
                catch{ }

                scriptfolder = Path.Combine(lookup.DatabaseFolder, "RecoveryScripts");
                if (!Directory.Exists(scriptfolder))
                {
                    // The folder is created even when no script is present.
                    Directory.CreateDirectory(scriptfolder);
                }

                script = Path.Combine(scriptfolder, "encdb.sql");
                if (File.Exists(script))
                {
                    string[] sqlLines = File.ReadAllLines(script);
                    foreach (string sql in sqlLines)
                    {
                        // Each line that is not blank and does not start with // is run as a
                        // separate statement, so each statement must sit on a single line.
                        if (!sql.StartsWith("//") && !string.IsNullOrWhiteSpace(sql))
                        {
                            RunSQL(sql);
                        }
                    }
                    // RunSQL handles its own errors, so the file is deleted even when some of its
                    // lines failed.
                    File.Delete(script);
                }

            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Always returns 0; no value is read from the database.
        /// </summary>
        public int GetSchemaVersionNumber()
        {
            return 0;
        }

        /// <summary>
        /// Reads the embedded script and runs all of it as one command, then records a row in
        /// SchemaChanges with the upgrade number, tag, description, an empty SQLScript and the
        /// current time.
        /// </summary>
        private bool RunUpgradeScript(int upgrade, string tag, string description)
        {
            bool b = false;
            // The number is zero-padded to three digits. For example, upgrade 1 gives
            // "Upgrade001.sql", read from the embedded resource
            // "Quamero.Data.ENC.Sqlite.UpgradeScripts.Upgrade001.sql".
            string upgradeFile = string.Format("Upgrade{0:000}.sql", upgrade);
            string resourceName = string.Format("Quamero.Data.ENC.Sqlite.UpgradeScripts.{0}", upgradeFile);

            using (Stream stream = Assembly.GetAssembly(typeof(DBUpgradeManager)).GetManifestResourceStream(resourceName))
            {
                using (StreamReader r = new StreamReader(stream))
                {
                    string sql = r.ReadToEnd();
                    RunSQL(sql);
                    // Values are bound as parameters, and datetime() with no arguments gives
                    // SQLite's current UTC time.
                    string historyInsert = @"insert into SchemaChanges (SchemaVersion, SchemaTag, Description, SQLScript, LastUpdate) values ( @version ,@tag, @description , '' , datetime())";
                    RunSQL(historyInsert,
                        new SqliteParameter("@version", upgrade),
                        new SqliteParameter("@tag", tag ?? string.Empty),
                        new SqliteParameter("@description", description ?? string.Empty));
                }
            }

            return b;
        }

        /// <summary>
        /// Opens a new connection for each call, attaches any parameters and executes without
        /// reading results. Errors go to ExceptionHandler and are not rethrown, so callers go on to
        /// their next statement.
        /// </summary>
        private void RunSQL(string script, params SqliteParameter[] parameters)
        {

            SqliteConnection conn = CreateSqlConnection();
            SqliteCommand cmd = new SqliteCommand(script, conn);
            try
            {
                // With the params array, a call that passes no parameters gets an empty array, so
                // the loop does nothing.
                foreach (SqliteParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

        }
    }
}
