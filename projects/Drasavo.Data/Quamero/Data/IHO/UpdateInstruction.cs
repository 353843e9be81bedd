namespace Quamero.Data.IHO
{
 
    /// <summary>
    /// 0 means the record is left as it is; the other values tell the update how to apply it.
    /// </summary>
    public enum UpdateInstruction
    {
        NoChange = 0,
        Insert = 1,
        Delete = 2,
        Modify = 3,

        // --- other names the parts use
        NoChanges = NoChange,
        INSERT = Insert
    }
}
