using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using XMLtoSHP;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// The products (chart cells and publications) a plan's route needs, each filed under the leg
    /// on which it was found. Cells found again on another leg are listed once.
    /// </summary>
    [Serializable]
    public class ProductCheckList : IEnumerable<ProductCheckListItem>
    {
        private List<ProductCheckListItem> items = new List<ProductCheckListItem>();

        // --- items

        public IEnumerator<ProductCheckListItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public int Count => items.Count;

        /// <summary>
        /// Used by the XML reader.
        /// </summary>
        public void Add(ProductCheckListItem item)
        {
            items.Add(item);
            AddToLeg(item);
        }

        /// <summary>
        /// Adds a chart cell found on the leg starting at routePoint, and links the cell to its
        /// checklist entry.
        /// </summary>
        public ProductCheckListItem Add(IS57ENC enc, RoutePoint routePoint)
        {
            if (enc == null)
                return null;

            var item = items.FirstOrDefault(i => i.IsENC && i.ShortName == enc.CellName);
            if (item == null)
            {
                item = new ProductCheckListItem()
                {
                    ShortName = enc.CellName,
                    Description = enc.Title,
                    Supplier = enc.DataServer,
                    ProductType = enc.ProductName,
                    ProductID = enc.ID,
                    IsENC = true,
                    Leg = routePoint?.Number ?? 0,
                    OnBoardStatus = StatusOf(enc)
                };
                Add(item);
            }

            enc.CheckListItem = item;
            if (!ENCCells.Contains(enc))
                ENCCells.Add(enc);
            return item;
        }

        /// <summary>
        /// Adds a publication found on the leg starting at routePoint.
        /// </summary>
        public ProductCheckListItem Add(Publication publication, RoutePoint routePoint)
        {
            if (publication == null)
                return null;

            var item = new ProductCheckListItem()
            {
                ShortName = publication.ShortName,
                Description = publication.Title,
                Supplier = publication.TypeString,
                ProductType = publication.TypeString,
                Leg = routePoint?.Number ?? 0,
                OnBoardStatus = OnBoardStatus.UnKnown
            };
            Add(item);
            return item;
        }

        /// <summary>
        /// Removes every product found on the leg starting at routePoint.
        /// </summary>
        public void RemoveAll(RoutePoint routePoint)
        {
            var leg = routePoint?.Number ?? 0;
            foreach (var item in items.Where(i => i.Leg == leg).ToList())
            {
                items.Remove(item);
                if (item.IsENC)
                    ENCCells.RemoveAll(e => e.CellName == item.ShortName);
            }
            LegCheckList.Remove(leg);
        }

        public void Clear()
        {
            items.Clear();
            LegCheckList.Clear();
            ENCCells.Clear();
        }

        // --- views

        /// <summary>
        /// The products of each leg, keyed by the number of the route point that starts it.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, List<ProductCheckListItem>> LegCheckList { get; } = new Dictionary<int, List<ProductCheckListItem>>();

        /// <summary>
        /// The chart cells of the list as loaded from the database; empty after the list is read
        /// back until the cells are looked up again.
        /// </summary>
        [XmlIgnore]
        public List<IS57ENC> ENCCells { get; } = new List<IS57ENC>();

        /// <summary>
        /// A cell held on board takes its database status; any other cell is not on board.
        /// </summary>
        public static OnBoardStatus StatusOf(IS57ENC enc)
        {
            if (!enc.IsOnBoard)
                return OnBoardStatus.NotOnBoard;
            if (enc.HasPermit && enc.Permit.IsExpired)
                return OnBoardStatus.Expired;
            return (OnBoardStatus)enc.OnBoardStatus;
        }

        private void AddToLeg(ProductCheckListItem item)
        {
            if (!LegCheckList.TryGetValue(item.Leg, out var list))
            {
                list = new List<ProductCheckListItem>();
                LegCheckList[item.Leg] = list;
            }
            list.Add(item);
        }
    }
}
