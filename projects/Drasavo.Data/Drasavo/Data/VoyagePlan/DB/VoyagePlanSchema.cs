namespace Drasavo.Data.VoyagePlan.DB
{
    /// <summary>
    /// The schema of the plan database. A plan row holds the plan's header and the plan as XML
    /// (without its routes); each route is a row of its own, in the route's XML form, so a route
    /// can be deleted or replaced on its own.
    /// </summary>
    public static class VoyagePlanSchema
    {
        public const string Create = @"
CREATE TABLE IF NOT EXISTS PassagePlan (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    Phase INTEGER NOT NULL DEFAULT 0,
    Approved INTEGER NOT NULL DEFAULT 0,
    ApprovedBy TEXT,
    Modified TEXT,
    Data TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS PlanRoute (
    PlanID INTEGER NOT NULL REFERENCES PassagePlan(ID) ON DELETE CASCADE,
    UniqueID TEXT NOT NULL,
    SortOrder INTEGER NOT NULL,
    Description TEXT,
    IsAlternative INTEGER NOT NULL DEFAULT 0,
    Data TEXT NOT NULL,
    PRIMARY KEY (PlanID, UniqueID)
);
";
    }
}
