/*
 * Code-table field for information associations; all parsing is inherited from the base code
 * field.
 */
namespace Quamero.Data.S101
{
    public class S101InformationAssoicationCodesField : S101BaseCodeField
    {
        public S101InformationAssoicationCodesField(S101FieldArea fieldArea) : base(fieldArea) { }
    }
}
