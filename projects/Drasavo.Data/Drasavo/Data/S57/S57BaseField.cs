namespace Drasavo.Data.S57
{
    /// <summary>
    /// Base of every S-57 field class: a field writes itself as one field area of a record.
    /// </summary>
    public abstract class S57BaseField
    {
        public virtual FieldArea EncodeField()
        {
            throw new System.NotSupportedException(GetType().Name + " is read only");
        }
    }
}
