/*
 * Code-table field for feature associations; all parsing is inherited from the base code field.
 */
namespace Quamero.Data.S101
{
    public class S101FeatureAssociationCodesField : S101BaseCodeField
    {
        public S101FeatureAssociationCodesField(S101FieldArea fieldArea) : base(fieldArea) { }
    }
}
