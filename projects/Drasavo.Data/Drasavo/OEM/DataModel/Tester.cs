/*
 * Builds a sample Order with five test items and returns it after a JSON round trip.
 */
using Drasavo.Data.ENC.OEMProcesses;
using Newtonsoft.Json;

namespace Drasavo.OEM.DataModel
{
	public static class Tester
	{
		public static Order CreateOrder()
		{
			Order test = new Order();

			test.VesselName = "MV Test";
			test.SystemID = MachineInfo.MachineGUID;
			
			for (int i=0;i<5;i++)
			{
				OrderItem item = new OrderItem();
				item.ProductID = "Test " + i.ToString();
				// The quantities run from 0 to 4, so the order's BasketSize is 10.
				item.ProductQuantity = i;
				item.ProductType = "Test";
				test.Add(item);
			}

			string js = JsonConvert.SerializeObject(test);

			return (Order)JsonConvert.DeserializeObject(js,typeof(Order));
		}
	}
}
