/*
 * Holds one database's share of the dataset catalogue for a fixed set of products, as a
 * product-to-dataset map and a support-file map. It moves these maps between a shared
 * S100_DatabaseManager and a binary stream. Load clears the local maps and awaits the read/writer,
 * then swaps whatever the maps hold into the manager and maps each dataset. Save copies the
 * manager's maps in and hands the segment to the read/writer. Read and Write define the binary
 * layout, and the version given to SetFileVersion is passed to each dataset before it reads or
 * writes; it is 0 if never set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace Quamero.Data.S100.Common
{
    public class DatabaseSegment : IDBItem
    {
        public string[] AvailableProducts { get; private set; } = new string[0];

        /// <summary>
        /// The product names joined with " / ", so S-101 and S-102 give "S-101 / S-102"; ToString
        /// also returns this value.
        /// </summary>
        public string ID { get; private set; } = "";

        // product - dataset ID - dataset
        private int fileVersion;
        private readonly IDataItemFactory itemFactory;
        /// <summary>
        /// The outer key is the product name. When Read fills the map, the inner key is each
        /// dataset's FileName, so a repeated name keeps the last dataset read.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, S100_DatasetDiscovery>> dataDictionary;
        private ConcurrentDictionary<string, S100_SupportFile> supportFilesDictionary;

        public DatabaseSegment(
            S100_DatabaseReadWriter readWriter,
            IDataItemFactory itemFactory = null,
            params string[] products)
        {
            if (products.Length == 0)
            { throw new ArgumentOutOfRangeException("products", "At least one product must be supplied"); }
            ID = string.Join(" / ", products);

            dataDictionary = new ConcurrentDictionary<string, ConcurrentDictionary<string, S100_DatasetDiscovery>>();
            supportFilesDictionary = new ConcurrentDictionary<string, S100_SupportFile>();

            DatabaseReadWriter = readWriter;
            this.itemFactory = itemFactory;
            AvailableProducts = products;
        }

        public async Task Load(S100_DatabaseManager dbManager)
        {
            dataDictionary.Clear();
            supportFilesDictionary.Clear();

            await DatabaseReadWriter.Load(this);

            // Each product is removed from the manager before the loaded maps go in, so a product
            // with no data in the stream ends up absent instead of keeping its old entries.
            foreach (var product in AvailableProducts)
            { dbManager.S100DataDictionary.Remove(product); }

            var supportFilesProduct = AvailableProducts[0];
            dbManager.S100_SupportFilesDictionary.TryRemove(supportFilesProduct, out var _);

            foreach (var product in dataDictionary.Keys)
            { dbManager.S100DataDictionary[product] = dataDictionary[product]; }

            dbManager.S100_SupportFilesDictionary[supportFilesProduct] = supportFilesDictionary;

            // Mapping runs last, once the manager holds every loaded product and the support
            // files.
            foreach (var kvDatasetIdToDSD in dataDictionary.Values)
                foreach (var ds in kvDatasetIdToDSD.Values)
                { ds.Map(dbManager);}
        }

        public void Save(S100_DatabaseManager dbManager)
        {
            dataDictionary.Clear();
            supportFilesDictionary = new ConcurrentDictionary<string, S100_SupportFile>();

            foreach (var product in AvailableProducts)
            {
                // A product the manager lacks gets an empty map, so Write still emits a record for
                // it. The maps stored here are the manager's own dictionary instances, not copies.
                if (!dbManager.S100DataDictionary.TryGetValue(product, out var dic))
                { dic = new ConcurrentDictionary<string, S100_DatasetDiscovery>(); }
                dataDictionary[product] = dic;
            }

            var supportFilesProduct = AvailableProducts[0];
            if (!dbManager.S100_SupportFilesDictionary.TryGetValue(supportFilesProduct, out var supportFiles))
            { supportFiles = new ConcurrentDictionary<string, S100_SupportFile>(); }
            supportFilesDictionary = supportFiles;

            DatabaseReadWriter.Save(this);
        }

        public Action OnUpdate { get; set; }

        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }

        /// <summary>
        /// Wraps the percentage and message in ProgressChangedEventArgs with this segment as
        /// sender; with no subscribers nothing happens.
        /// </summary>
        public void Progress(int percentageComplete, string message)
        {
            var ev = new ProgressChangedEventArgs(percentageComplete, message);

            NotifyProgressChanged(this, ev);
        }
        
        private void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(sender, e);
        }

        public event ProgressChangedEventHandler ProgressChanged;

        #region IDBItem Members

        /// <summary>
        /// Layout: an Int32 product count; then, for each product, a length-prefixed name, an Int32
        /// dataset count and that many datasets; then an Int32 support-file count and the support
        /// files.
        /// </summary>
        public void Read(BinaryReader r)
        {
            if (dataDictionary == null) { return; }

            var procKeys = r.ReadInt32();
            for (int i = 0; i < procKeys; i++)
            {
                var s100Product = r.ReadString();
                var dsKeys = r.ReadInt32();
                var dsDic = new ConcurrentDictionary<string, S100_DatasetDiscovery>();
                dataDictionary[s100Product] = dsDic;

                for (int j = 0; j < dsKeys; j++)
                {
                    // Each dataset needs the file version before Read so it can parse older
                    // layouts. A segment without a factory (the S-100 products) reads plain
                    // datasets.
                    var ds = itemFactory?.CreateDSD() ?? new S100_DatasetDiscovery();
                    ds.SetFileVersion(fileVersion);
                    ds.Read(r);
                    itemFactory?.PostCreate(ds);
                    dsDic[ds.FileName] = ds;
                }
            }

            var supportFileNum = r.ReadInt32();
            for (int i = 0; i < supportFileNum; i++)
            {
                // Every support file gets the first product as its ProductKey and is keyed by
                // FileName.
                var supportFile = new S100_SupportFile() { ProductKey = AvailableProducts[0] };
                supportFile.Read(r);
                supportFilesDictionary[supportFile.FileName] = supportFile;
            }
        }

        public void Write(BinaryWriter w)
        {
            if (dataDictionary == null) { return; }
            // Read expects as many product records as this count, so dataDictionary must hold one
            // key per available product, as Save arranges.
            w.Write(AvailableProducts.Length);
            foreach (var pKey in dataDictionary.Keys)
            {
                var dic = dataDictionary[pKey];
                w.Write(pKey);
                w.Write(dic.Count);
                foreach (var dsKey in dic.Keys)
                {
                    var ds = dic[dsKey];
                    ds.SetFileVersion(fileVersion);
                    ds.Write(w);
                }
            }

           w.Write(supportFilesDictionary.Count);
            foreach (var supportFile in supportFilesDictionary.Values)
            {
                supportFile.Write(w);   
            }
        }

        #endregion

        public S100_DatabaseReadWriter DatabaseReadWriter { get; private set; }

        public void SetFileVersion(int fileVersion)
        {
            this.fileVersion = fileVersion;
        }

        public override string ToString()
        {
            return ID;
        }
    }
}
