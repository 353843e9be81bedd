namespace Quamero.Data.S101
{
    /// <summary>
    /// Code table field for attributes (ATCS); parsing is left to the base class.
    /// </summary>
    public class S101AttributeCodeField : S101BaseCodeField
    {
        public S101AttributeCodeField(S101FieldArea fieldArea) : base(fieldArea) { }
    }
}
