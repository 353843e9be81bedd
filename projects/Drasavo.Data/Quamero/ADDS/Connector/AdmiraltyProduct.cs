/*
 * Carries a product's name, edition and update number as plain settable properties.
 */
namespace Quamero.ADDS.Connector
{
    public class AdmiraltyProduct
    {
        /// <summary>
        /// Leaves productName null and both numbers zero until they are set.
        /// </summary>
        public AdmiraltyProduct()
        {
                
        }

        /// <summary>
        /// Copies cellName into productName and stores both numbers as given, without checks.
        /// </summary>
        public AdmiraltyProduct(string cellName,int edition,int updateNum)
        {
            productName = cellName;
            editionNumber = edition;
            updateNumber = updateNum;
        }

        public string productName
        {
            get;
            set;
        }
        public int editionNumber
        {
            get;
            set;
        }
        public int updateNumber
        {
            get;
            set;
        }
    }
}
