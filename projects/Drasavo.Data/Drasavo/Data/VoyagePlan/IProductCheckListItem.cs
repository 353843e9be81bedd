using Drasavo.Data.Navigation;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// A product (chart cell or publication) the voyage needs, found along a leg of the route.
    /// </summary>
    public interface IProductCheckListItem
    {
        string ShortName { get; set; }

        string Description { get; set; }

        string Supplier { get; set; }

        string ProductType { get; set; }

        OnBoardStatus OnBoardStatus { get; set; }

        string OnBoardStatusStr { get; }

        /// <summary>
        /// Number of the route point that starts the leg on which the product was found.
        /// </summary>
        int Leg { get; set; }
    }
}
