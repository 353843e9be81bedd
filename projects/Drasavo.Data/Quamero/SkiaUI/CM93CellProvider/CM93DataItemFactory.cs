/*
 * Supplies the database with CM93 discovery records and plain support files. After creation, it
 * flags each CM93 record as on board when the licence manager returns a non-empty key string for
 * its product and cell name.
 */
using Quamero.Data.CM93.Encryption;
using System;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93DataItemFactory : IDataItemFactory
    {
        private readonly LicenceManager licenceManager;

        public CM93DataItemFactory(LicenceManager licenceManager)
        {
            this.licenceManager = licenceManager;
        }

        public S100_DatasetDiscovery CreateDSD()
        {
            return new CM93DatasetDiscovery();
        }

        /// <summary>
        /// Items of other types are left unchanged.
        /// </summary>
        public void PostCreate(IDBItem dbItem)
        {
            if (dbItem is CM93DatasetDiscovery cm93Dsd)
            {
                var cnumStr = licenceManager.LicenceString(cm93Dsd.ProductSpecification.Name, cm93Dsd.CellName).Item1;
                cm93Dsd.IsOnBoard = !String.IsNullOrEmpty(cnumStr);
            }
        }

        public S100_SupportFile CreateSupportFile()
        {
            return new S100_SupportFile();
        }
    }
}
