/*
 * Stores voyage plans in a SQLite file: each plan row holds header columns plus the plan's XML
 * without its routes, and each route is its own row keyed by plan ID and route UniqueID. Every
 * public member opens its own connection and disposes it before returning. SavePlan writes the
 * plan row and then its routes inside one transaction. LoadPlan reverses this by reading the plan
 * XML, adding the route rows in SortOrder and calling Relink.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Microsoft.Data.Sqlite;

namespace Drasavo.Data.VoyagePlan.DB
{
    /// <summary>
    /// The plan database (SQLite, schema in VoyagePlanSchema). Manager is the database the
    /// program uses; it is created on first use beside the program unless set before.
    /// </summary>
    public class DBManager
    {
        /// <summary>
        /// Backing field for Manager; stays null until the first get or an explicit set.
        /// </summary>
        private static DBManager manager;

        // Serialisers with overrides are not cached by the runtime, so each is built once.
        private static readonly XmlSerializer planSerializer = CreatePlanSerializer();
        /// <summary>
        /// Used both to write route rows in SaveRoutes and to read them in LoadPlan, so both sides
        /// share one XML form.
        /// </summary>
        private static readonly XmlSerializer routeSerializer = new XmlSerializer(typeof(Route));

        /// <summary>
        /// Built once per instance; every call opens a new connection from it.
        /// </summary>
        private readonly string connectionString;

        public DBManager(string fileName)
        {
            FileName = fileName;
            // Without pooling, disposing a connection closes the file. ForeignKeys turns SQLite's
            // foreign key checks on for each connection; DeletePlan relies on this for the ON
            // DELETE CASCADE of PlanRoute rows.
            connectionString = new SqliteConnectionStringBuilder()
            {
                DataSource = fileName,
                Pooling = false,
                ForeignKeys = true
            }.ToString();

            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                // The schema uses CREATE TABLE IF NOT EXISTS, so running it on each construction
                // leaves an existing file's data in place.
                command.CommandText = VoyagePlanSchema.Create;
                command.ExecuteNonQuery();
            }
        }

        public static DBManager Manager
        {
            get
            {
                // Not created until first read. Setting null makes the next read create the
                // default database beside the program again.
                if (manager == null)
                    manager = new DBManager(Path.Combine(AppContext.BaseDirectory, "VoyagePlans.db"));
                return manager;
            }
            set { manager = value; }
        }

        public string FileName { get; }

        // --- plans

        /// <summary>
        /// The stored plans, newest change first.
        /// </summary>
        public List<PassagePlan> PassagePlans
        {
            get
            {
                var plans = new List<PassagePlan>();
                using (var connection = Open())
                using (var command = connection.CreateCommand())
                {
                    // When two plans share a Modified value, the one with the higher ID comes
                    // first.
                    command.CommandText = "SELECT ID, Name, Phase, Approved, ApprovedBy, Modified FROM PassagePlan ORDER BY Modified DESC, ID DESC";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by their position in the SELECT. A NULL Modified
                            // becomes default(DateTime). RoundtripKind keeps the DateTimeKind that
                            // the "o" format wrote in SavePlan.
                            plans.Add(new PassagePlan()
                            {
                                ID = reader.GetInt64(0),
                                Name = reader.GetString(1),
                                Phase = (PlanPhase)reader.GetInt32(2),
                                Approved = reader.GetInt32(3) != 0,
                                ApprovedBy = reader.IsDBNull(4) ? null : reader.GetString(4),
                                Modified = reader.IsDBNull(5) ? default(DateTime) : DateTime.Parse(reader.GetString(5), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                            });
                        }
                    }
                }
                return plans;
            }
        }

        /// <summary>
        /// Stores the plan and its routes. A plan without an ID gets a new one; a plan with an ID
        /// not yet stored (one received from another station) keeps it. Routes no longer in the
        /// plan are removed.
        /// </summary>
        public void SavePlan(VoyagePlan plan)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                // These values are shared by the UPDATE and INSERT statements below. A null name
                // becomes empty because Name is NOT NULL. A null ModifiedBy is passed as DBNull so
                // the column stores NULL.
                var values = new Dictionary<string, object>()
                {
                    { "$name", plan.Name ?? string.Empty },
                    { "$phase", (int)plan.RevisionControl.CurrentPhase },
                    { "$approved", plan.RevisionControl.ApprovalFlag ? 1 : 0 },
                    { "$approvedBy", (object)plan.RevisionControl.ModifiedBy ?? DBNull.Value },
                    { "$modified", plan.RevisionControl.ModifiedDateTime.ToString("o", CultureInfo.InvariantCulture) },
                };

                int updated = 0;
                // A plan with an ID is updated first. If no row matched (updated is 0), it is
                // inserted with that same ID instead of getting a new one.
                if (plan.ID != 0)
                {
                    values["$id"] = plan.ID;
                    values["$data"] = PlanXml(plan);
                    updated = Execute(connection, transaction,
                        "UPDATE PassagePlan SET Name = $name, Phase = $phase, Approved = $approved, ApprovedBy = $approvedBy, Modified = $modified, Data = $data WHERE ID = $id", values);
                    if (updated == 0)
                        Execute(connection, transaction,
                            "INSERT INTO PassagePlan (ID, Name, Phase, Approved, ApprovedBy, Modified, Data) VALUES ($id, $name, $phase, $approved, $approvedBy, $modified, $data)", values);
                }
                else
                {
                    // Data is NOT NULL but the XML needs the ID, so an empty string fills the
                    // column until the update below. LoadPlan treats empty Data as no plan.
                    values["$data"] = string.Empty;
                    Execute(connection, transaction,
                        "INSERT INTO PassagePlan (Name, Phase, Approved, ApprovedBy, Modified, Data) VALUES ($name, $phase, $approved, $approvedBy, $modified, $data)", values);
                    // SQLite returns the new AUTOINCREMENT key as Int64. It is set on the plan
                    // before PlanXml runs so the stored XML carries it.
                    plan.ID = (long)Scalar(connection, transaction, "SELECT last_insert_rowid()", null);
                    // The XML holds the ID, so it is written once the ID is known.
                    Execute(connection, transaction, "UPDATE PassagePlan SET Data = $data WHERE ID = $id",
                        new Dictionary<string, object>() { { "$data", PlanXml(plan) }, { "$id", plan.ID } });
                }

                // Routes are written inside the same transaction. If anything throws before
                // Commit, disposing the transaction rolls back the plan row as well.
                SaveRoutes(connection, transaction, plan);
                transaction.Commit();
            }
        }

        /// <summary>
        /// The stored plan with this ID, with its routes, or null when there is none.
        /// </summary>
        public VoyagePlan LoadPlan(long id)
        {
            using (var connection = Open())
            {
                // The result is null both when no row matches and when Data is NULL.
                var data = Scalar(connection, null, "SELECT Data FROM PassagePlan WHERE ID = $id",
                    new Dictionary<string, object>() { { "$id", id } }) as string;
                if (string.IsNullOrEmpty(data))
                    return null;

                VoyagePlan plan;
                using (var reader = new StringReader(data))
                {
                    // The routes are not in this XML; they are added from the PlanRoute rows
                    // below.
                    plan = (VoyagePlan)planSerializer.Deserialize(reader);
                }
                // The requested ID overrides whatever ID the XML holds.
                plan.ID = id;

                using (var command = connection.CreateCommand())
                {
                    // SortOrder holds each route's position in AllRoutes at save time, so routes
                    // come back in that order.
                    command.CommandText = "SELECT Data FROM PlanRoute WHERE PlanID = $id ORDER BY SortOrder";
                    command.Parameters.AddWithValue("$id", id);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            using (var text = new StringReader(reader.GetString(0)))
                            {
                                plan.AllRoutes.AddRoute((Route)routeSerializer.Deserialize(text));
                            }
                        }
                    }
                }
                // Runs only after every route row has been added.
                plan.Relink();
                return plan;
            }
        }

        public void DeletePlan(long id)
        {
            using (var connection = Open())
            {
                // The plan's PlanRoute rows go with it through ON DELETE CASCADE, which works only
                // because the connection string enables foreign keys.
                Execute(connection, null, "DELETE FROM PassagePlan WHERE ID = $id", new Dictionary<string, object>() { { "$id", id } });
            }
        }

        // --- helpers

        private void SaveRoutes(SqliteConnection connection, SqliteTransaction transaction, VoyagePlan plan)
        {
            // UniqueIDs of the routes the plan holds now; any row not listed here is deleted
            // below.
            var kept = new List<string>();
            int order = 0;
            foreach (Route route in plan.AllRoutes)
            {
                // The new GUID is set on the route object before it is serialised, so the route's
                // XML carries it and later saves replace this same row.
                if (string.IsNullOrEmpty(route.UniqueID))
                    route.UniqueID = Guid.NewGuid().ToString();
                kept.Add(route.UniqueID);

                string xml;
                using (var ms = new MemoryStream())
                {
                    routeSerializer.Serialize(ms, route);
                    xml = Encoding.UTF8.GetString(ms.ToArray());
                }

                // The key is (PlanID, UniqueID), so an existing route row is replaced and a new
                // route is inserted. order++ numbers the routes 0, 1, 2 in AllRoutes order.
                Execute(connection, transaction,
                    "INSERT OR REPLACE INTO PlanRoute (PlanID, UniqueID, SortOrder, Description, IsAlternative, Data) VALUES ($plan, $uid, $order, $description, $alternative, $data)",
                    new Dictionary<string, object>()
                    {
                        { "$plan", plan.ID },
                        { "$uid", route.UniqueID },
                        { "$order", order++ },
                        { "$description", (object)route.Description ?? DBNull.Value },
                        { "$alternative", route.IsAlternative ? 1 : 0 },
                        { "$data", xml }
                    });
            }

            // Every route row stored for this plan, including those just written.
            var stored = new List<string>();
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT UniqueID FROM PlanRoute WHERE PlanID = $plan";
                command.Parameters.AddWithValue("$plan", plan.ID);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        stored.Add(reader.GetString(0));
                }
            }

            // Example: stored {A, B, C}, kept {A, C}, DeletedRoutes {B, D} gives B and D; Union
            // removes the duplicate B. D matches no row and deletes nothing.
            foreach (var uid in stored.Where(s => !kept.Contains(s)).Union(plan.DeletedRoutes.Where(d => !kept.Contains(d))))
            {
                Execute(connection, transaction, "DELETE FROM PlanRoute WHERE PlanID = $plan AND UniqueID = $uid",
                    new Dictionary<string, object>() { { "$plan", plan.ID }, { "$uid", uid } });
            }
        }

        /// <summary>
        /// The XML string is stored as TEXT and read back through a StringReader in LoadPlan, so
        /// both sides go through planSerializer.
        /// </summary>
        private static string PlanXml(VoyagePlan plan)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                planSerializer.Serialize(writer, plan);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The plan's own XML without its routes, which are stored as rows of their own.
        /// </summary>
        private static XmlSerializer CreatePlanSerializer()
        {
            // Because the same serialiser also reads, an AllRoutes element found in stored XML is
            // skipped on load.
            var overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(VoyagePlan), nameof(VoyagePlan.AllRoutes), new XmlAttributes() { XmlIgnore = true });
            return new XmlSerializer(typeof(VoyagePlan), overrides);
        }

        private SqliteConnection Open()
        {
            // The caller owns the opened connection and must dispose it.
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Returns the number of rows affected; SavePlan uses this to tell whether the UPDATE found
        /// the plan.
        /// </summary>
        private static int Execute(SqliteConnection connection, SqliteTransaction transaction, string sql, Dictionary<string, object> values)
        {
            using (var command = connection.CreateCommand())
            {
                // Microsoft.Data.Sqlite requires a command's Transaction to be set while its
                // connection has an open transaction, so both helpers take it; null is passed
                // outside transactions.
                command.Transaction = transaction;
                command.CommandText = sql;
                if (values != null)
                {
                    foreach (var value in values)
                        command.Parameters.AddWithValue(value.Key, value.Value);
                }
                return command.ExecuteNonQuery();
            }
        }

        private static object Scalar(SqliteConnection connection, SqliteTransaction transaction, string sql, Dictionary<string, object> values)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                if (values != null)
                {
                    foreach (var value in values)
                        command.Parameters.AddWithValue(value.Key, value.Value);
                }
                // Returns the first column of the first row, or null when there are no rows.
                return command.ExecuteScalar();
            }
        }
    }
}
