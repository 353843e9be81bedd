namespace Quamero.Data.S101
{
    /// <summary>
    /// Code table field for association roles (ARCS); parsing is left to the base class.
    /// </summary>
    public class S101AssociationRoleCodesField : S101BaseCodeField
    {
        public S101AssociationRoleCodesField(S101FieldArea fieldArea) : base(fieldArea) { }
    }
}
