using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils.S100;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Finds a cell's model through the loader registered for its product key ("S-101", "S57",
    /// "CM93", the S-10x grids), and keeps the S-102 surfaces found for each bounds the presenter
    /// asks about.
    /// </summary>
    public class CellDataModelLoader : ICellModelLoader
    {
        private const string S57Key = "S57";
        private const string S102Key = "S-102";

        private readonly ENCManager encManager;

        public CellDataModelLoader(S101ENCManager s101ENCManager, ENCManager encManager, S100CellManager s100CellManager)
        {
            S101ENCManager = s101ENCManager;
            this.encManager = encManager;
            S100CellManager = s100CellManager;

            LoaderDictionary["S-101"] = S101Cache;
            foreach (string key in new[] { S102Key, "S-104", "S-111" })
            {
                LoaderDictionary[key] = S100_DatabaseManager.S100Cache;
            }
        }

        // --- the managers and caches

        public S101ENCManager S101ENCManager { get; }

        public S100CellManager S100CellManager { get; }

        public S100_DatabaseManager S100_DatabaseManager => S101ENCManager.S100_DatabaseManager;

        public S101Cache S101Cache => S101ENCManager.S101Cache;

        public Drasavo.Data.IHO.Cache S57Cache => encManager?.Cache;

        /// <summary>
        /// The loader of each product key; S57 cells go through S57Cache instead.
        /// </summary>
        public Dictionary<string, ICellDataModelLoader> LoaderDictionary { get; } = new Dictionary<string, ICellDataModelLoader>();

        /// <summary>
        /// Every product key this loader can answer for, S57 included.
        /// </summary>
        public string[] ENCKeys => LoaderDictionary.Keys.Append(S57Key).Distinct().ToArray();

        public bool IsWaterLevelAdjustmentEnabled => S100CellManager?.AppSettings?.IsWaterLevelAdjustmentEnabled ?? false;

        /// <summary>
        /// The S-102 surfaces found by FindByCellsBounds, under the bounds they were found for.
        /// </summary>
        public Dictionary<GBounds, List<ICellDataModel>> BoundsDic { get; } = new Dictionary<GBounds, List<ICellDataModel>>();

        // --- lookup

        public IDataSetDiscovery FindProductByCellName(string productKey, string cellName)
        {
            return S100_DatabaseManager.FindProductByCellName(productKey, cellName);
        }

        public IEnumerable<IDataSetDiscovery> FindProductsByKey(string productKey)
        {
            if (S100_DatabaseManager.S100DataDictionary.TryGetValue(productKey, out var products))
            {
                return products.Values;
            }
            return Enumerable.Empty<IDataSetDiscovery>();
        }

        public IS57ENC LookupS57(S100_DatasetDiscovery dataSetDiscoveryItem)
        {
            return encManager?.CellFinder?.GetAVCSByName(dataSetDiscoveryItem.CellName);
        }

        // --- loading

        public ICellDataModel GetModel(IDataSetDiscovery dataSetDiscoveryItem)
        {
            try
            {
                S57Cell s57Cell = GetS57Cell(dataSetDiscoveryItem);
                if (s57Cell != null)
                {
                    return S57Cache.GetModel(s57Cell);
                }
                return GetLoader(dataSetDiscoveryItem)?.GetModel(dataSetDiscoveryItem);
            }
            catch (Exception exc)
            {
                new ExceptionHandler(exc);
                return null;
            }
        }

        public ICellStaticData GetStaticData(IDataSetDiscovery dataSetDiscoveryItem)
        {
            try
            {
                S57Cell s57Cell = GetS57Cell(dataSetDiscoveryItem);
                if (s57Cell != null)
                {
                    return S57Cache.GetSummary(s57Cell).StaticData;
                }
                return GetLoader(dataSetDiscoveryItem)?.GetStaticData(dataSetDiscoveryItem);
            }
            catch (Exception exc)
            {
                new ExceptionHandler(exc);
                return null;
            }
        }

        private ICellDataModelLoader GetLoader(IDataSetDiscovery dataSetDiscoveryItem)
        {
            if ((dataSetDiscoveryItem is S100_DatasetDiscovery ds) && LoaderDictionary.TryGetValue(ds.ProductTypeString, out var loader))
            {
                return loader;
            }
            return null;
        }

        /// <summary>
        /// Null unless the item is an S57 chart the ENC database knows.
        /// </summary>
        private S57Cell GetS57Cell(IDataSetDiscovery dataSetDiscoveryItem)
        {
            IS57ENC enc = dataSetDiscoveryItem as IS57ENC;
            if ((enc == null) && (dataSetDiscoveryItem is S100_DatasetDiscovery ds) && (ds.ProductTypeString == S57Key))
            {
                enc = LookupS57(ds);
            }
            return ((enc != null) && (S57Cache != null)) ? new S57Cell(enc) : null;
        }

        // --- bounds search (GlobePresenter.OnFindByCellsBounds / OnClearENCFindByBounds)

        /// <summary>
        /// Stores the S-102 surfaces whose coverage meets the bounds; true when any was found.
        /// </summary>
        public bool FindByCellsBounds(double scale, GBounds bounds)
        {
            var models = new List<ICellDataModel>();
            foreach (S100_DatasetDiscovery ds in S100_DatabaseManager.FindProductByBounds(bounds, S102Key))
            {
                ICellDataModel model = GetModel(ds);
                if (model != null)
                {
                    models.Add(model);
                }
            }
            BoundsDic[bounds] = models;
            return models.Count > 0;
        }

        public void ClearENCFindByBounds()
        {
            BoundsDic.Clear();
        }
    }
}
