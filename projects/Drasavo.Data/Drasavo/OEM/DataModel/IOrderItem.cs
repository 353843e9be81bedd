/*
 * Contract for one order line, holding product type, ID, description and quantity.
 */
namespace Drasavo.OEM.DataModel
{
	public interface IOrderItem
	{
		string ProductType { get; set; }
		string ProductID { get; set; }
		int ProductQuantity { get; set; }
		string ProductDescription { get; set; }
	}
}
