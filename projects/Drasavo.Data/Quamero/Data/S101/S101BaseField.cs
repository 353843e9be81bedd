namespace Quamero.Data.S101
{
    /// <summary>
    /// Base of every S-101 field class: offset is the read position in the field area, left where
    /// the last subfield ended so that a derived field, or the next repeated entry, reads on from it.
    /// </summary>
    public abstract class S101BaseField
    {
        protected int offset;
    }
}
