/*
 * Covers the order basket's JSON round trip, duplicate handling, Clear and the tab-separated text
 * export. Item builds a basket line whose description is derived from the product ID.
 */
using System.Linq;
using Drasavo.OEM.DataModel;
using Newtonsoft.Json;
using Xunit;

namespace Drasavo.Data.Tests.Part004
{
    public class OrderTests
    {
        private static OrderItem Item(string id, int qty)
        {
            return new OrderItem { ProductID = id, ProductType = "AVCS", ProductDescription = id + " cell", ProductQuantity = qty };
        }

        [Fact]
        public void BasketRoundTripsThroughJson()
        {
            var order = new Order { VesselName = "MV Test", IMONumber = "9123456", SystemID = "SYS1", VoyagePlanID = 7 };
            order.Add(Item("GB100001", 12));
            order.Add("GB200002", "second cell", "AVCS", 3);

            var copy = new Order();
            // The list is captured before SetJSON so Assert.Same can show the load fills the
            // existing collection rather than replacing it.
            var items = copy.Items;
            copy.SetJSON(order.GetJSON());

            Assert.Equal(order.GUID, copy.GUID);
            Assert.Equal("MV Test", copy.VesselName);
            Assert.Equal(7, copy.VoyagePlanID);
            Assert.Same(items, copy.Items);
            Assert.Equal(new[] { "GB100001", "GB200002" }, copy.Items.Select(i => i.ProductID));
            Assert.Equal(new[] { 12, 3 }, copy.Items.Select(i => i.ProductQuantity));
            // BasketSize is not written to the JSON.
            Assert.DoesNotContain("BasketSize", order.GetJSON());
        }

        [Fact]
        public void AddKeepsProductsUniqueAndClearStartsANewOrder()
        {
            var order = new Order();
            order.Add(Item("GB100001", 1));
            // A second add of the same ProductID, through either overload, is ignored, and the
            // first quantity of 1 stays.
            order.Add(Item("GB100001", 6));
            order.Add("GB100001", "again", "AVCS", 2);
            Assert.Equal(1, order.BasketSize);
            Assert.Equal(1, order.Items[0].ProductQuantity);

            var guid = order.GUID;
            // Clear empties the basket and issues a new GUID, so the next order is distinct.
            order.Clear();
            Assert.Equal(0, order.BasketSize);
            Assert.NotEqual(guid, order.GUID);
        }

        [Fact]
        public void TextExportNamesOnlyPrirorioTypes()
        {
            var order = new Order { VesselName = "MV Test", IMONumber = "9123456" };
            order.Add(new OrderItem { ProductID = "GB100001", ProductType = "AVCS" });
            order.Add(new OrderItem { ProductID = "TT1", ProductType = "PRIRORIO TotalTide" });
            var lines = order.ToTxtString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

            // The first type is written as ENC Units, while the second type's name is written as
            // given.
            Assert.Equal("ENC Units\tGB100001\t\t\t", lines[1]);
            Assert.Equal("PRIRORIO TotalTide\tTT1\t\t\t", lines[2]);
            Assert.Equal("#System ID |" + order.GUID, lines[5]);
        }
    }
}
