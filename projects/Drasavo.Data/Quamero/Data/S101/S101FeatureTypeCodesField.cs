/*
 * Code-table field for feature types; all parsing is inherited unchanged.
 */
namespace Quamero.Data.S101
{
    public class S101FeatureTypeCodesField : S101BaseCodeField
    {
        public S101FeatureTypeCodesField(S101FieldArea fieldArea) : base(fieldArea) { }
    }
}
