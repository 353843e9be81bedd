/*
 * Serves ENC cells and permits straight from a product's folders by reading PRODUCTS.TXT and
 * PERMIT.TXT, while filling the AbstractSQLDBManager contract. GetEncs builds one ENC per product
 * entry, each with its expected base-cell path. GetEncPermits wraps each validated permit. The
 * ENCFileFinder property ties the two together: it links ENCs and permits that share a cell name
 * and hands every ENC one shared finder. Results are cached in fields on first use, so later calls
 * get the same objects. FindLatest goes through ENCFileFinder, so the first lookup can trigger
 * loading of products, permits and the mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.ENC.FileOnlyDB
{
    public class FileOnlyDBManager : AbstractSQLDBManager
    {
        private ProductTypeEnum productTypeName;
        /// <summary>
        /// Cache filled by GetEncPermits on its first call; null means not yet loaded.
        /// ENCFileFinder passes it straight to InitilaiseMappings.
        /// </summary>
        private List<Drasavo.Data.ENC.SQLDB.ENCPermit> permitList;
        /// <summary>
        /// Cache filled by GetEncs. Once built it is never rebuilt, even when it is an empty list
        /// because PRODUCTS.TXT was absent.
        /// </summary>
        private List<Drasavo.Data.ENC.SQLDB.ENC> encList;
        private List<IENCFileReference> fileReferences;
        /// <summary>
        /// Set only when PRODUCTS.TXT exists. A missing file leaves it null, and the ProductsFile
        /// getter looks again on each access.
        /// </summary>
        private ProductsFile productsFile;
        private ENCFileFinder fileFinder;
        /// <summary>
        /// Cache for GetPermittedENC, built on its first call.
        /// </summary>
        private List<IS57ENC> permittedList;
       

        /// <summary>
        /// The folder lookup goes to the base class and is read back through VolumeLoader for the
        /// product, NOAA and AVCS folders and the hardware ID.
        /// </summary>
        public FileOnlyDBManager(IFolderLookup volumeLoader, ProductTypeEnum productName) : base(volumeLoader)
        {
            this.productTypeName = productName;
        }

        public override IQueryable<IImportHistory> GetImports()
        {
            throw new NotImplementedException();
        }

        public override IQueryable<IENCProduct> GetProductTypes()
        {
            throw new System.NotImplementedException();
        }

        public override void SaveChanges()
        {
        }

        public override int UpdateReferenceDate(IENCProduct pt, DateTime dateTime)
        {
            return 0;
        }

        public ProductTypeEnum ProductTypeName { get { return this.productTypeName; } }

        public override IQueryable<IENCPermit> GetEncPermits()
        {

            // Permits are read and validated only on the first call. ENCPermitFile re-reads the
            // file on every access, so this cache keeps that work to once.
            if (permitList == null)
            {
                this.permitList = new List<Drasavo.Data.ENC.SQLDB.ENCPermit>();
                foreach (ENCPermit permit in ENCPermitFile.ENC)
                {
                    Drasavo.Data.ENC.SQLDB.ENCPermit sqlPermit = new Drasavo.Data.ENC.SQLDB.ENCPermit(permit);
                    permitList.Add(sqlPermit);
                }
            }
            return permitList.AsQueryable();
        }

        public override IQueryable<Drasavo.Data.ENC.SQLDB.IS57ENC> GetEncs()
        {
            if (encList == null)
            {
                var prod = GetENCProduct(ProductTypeName);
                string productPath = this.VolumeLoader.GetProductFolder(this.ProductTypeName);
                this.encList = new List<Drasavo.Data.ENC.SQLDB.ENC>();
                if (this.ProductsFile != null)
                {
                    foreach (Product product in this.ProductsFile.Products)
                    {
                        Drasavo.Data.ENC.SQLDB.ENC enc = new Drasavo.Data.ENC.SQLDB.ENC(product, this.SENCFolder, productPath, prod, true);
                        // Hands each ENC this manager's lookup, which resolves a cell name to the
                        // ID of the first matching ENC in ENCs.
                        enc.LookUpSencIndex = LookUpSencIndex;
                        string fileNamePath;

                        // Chosen by the enum's name text. NOAA cells sit directly under ENC_ROOT,
                        // while every other product type, PRIMAR included, uses the nested layout
                        // below.
                        if (string.Equals(ProductTypeName.ToString(), "NOAA"))
                        {
                            fileNamePath = Path.Combine(
                                this.VolumeLoader.NOAAFolder, 
                                "ENC_ROOT", 
                                enc.CellName);
                        }
                        else
                        {
                            // Nests by the first two characters of the cell name, then the cell
                            // name, then the edition, so the cell name needs at least two
                            // characters. For cell GB100001 at edition 3 the file becomes
                            // AVCSFolder/ENC_ROOT/GB/GB100001/3/GB100001.000.
                            fileNamePath = Path.Combine(
                                this.VolumeLoader.AVCSFolder, 
                                "ENC_ROOT",
                                enc.CellName.Substring(0, 2),
                                enc.CellName,
                                Convert.ToString(enc.Edition));
                        }
                        // The base cell file is the cell name with the .000 extension, inside the
                        // folder chosen above. For NOAA cell US5ABC01 that is
                        // NOAAFolder/ENC_ROOT/US5ABC01/US5ABC01.000.
                        enc.FileName = Path.Combine(fileNamePath, string.Format("{0}.000", enc.CellName));
                        this.encList.Add(enc);
                    }
                }
            }
            return this.encList.AsQueryable();
        }

        public override IQueryable<IENCFileReference> GetEncFileReferences()
        {
            // No file references are kept in this mode, so callers get an empty list that is
            // reused on later calls.
            if (fileReferences == null)
            {
                fileReferences = new List<IENCFileReference>();
            }
            return fileReferences.AsQueryable();
        }

        /// <summary>
        /// Compares with string.Equals, so the match is exact and case-sensitive, and the first ENC
        /// in ENCs with that cell name wins.
        /// </summary>
        public override long LookUpSencIndex(string cellName)
        {
            return ((Drasavo.Data.ENC.SQLDB.ENC)this.ENCs.Where(e => string.Equals(e.CellName, cellName)).FirstOrDefault()).ID;
        }

        public void AddUpdate(IS57ENC enc, string filePath, string volume)
        {
            throw new NotImplementedException();
        }

        #region Base methods
        public ENCPermitFile ENCPermitFile
        {
            get
            {
                // Not cached: each access reads PERMIT.TXT from the product folder root again,
                // reports progress at zero percent and revalidates.
                string SignatureFile = "PERMIT.TXT";
                string fileName = Path.Combine(this.VolumeLoader.GetProductFolder(ProductTypeName), SignatureFile);
                ENCPermitFile permitFile = new ENCPermitFile();
                PermitInstaller permitInstaller = new PermitInstaller(permitFile);

                this.NotifyProgressChanged(this, new ProgressChangedEventArgs(0, string.Format("Validating new permits...")));

                permitInstaller.LoadPermitFile(fileName, false);
                // Permits are checked against the hardware ID from the folder lookup, wrapped as
                // an S63Value.
                permitInstaller.Validate(new S63Value(VolumeLoader.HWID));
                return permitFile;
            }
        }

        public ProductsFile ProductsFile
        {
            get
            {
                // PRODUCTS.TXT is read from the INFO subfolder. If it is absent the property
                // returns null and GetEncs yields no ENCs.
                if (productsFile == null)
                {
                    string SignatureFile = "PRODUCTS.TXT";
                    string fileName = Path.Combine(this.VolumeLoader.GetProductFolder(ProductTypeName), "INFO", SignatureFile);

                    if (File.Exists(fileName))
                    {
                        productsFile = new ProductsFile();
                        productsFile.Load(fileName);
                    }
                }
                return productsFile;
            }
        }

        public ENCFileFinder ENCFileFinder
        {
            get
            {
                // First access builds both lists before mapping. InitilaiseMappings works on the
                // encList and permitList fields, which stay null until GetEncs and GetEncPermits
                // have run.
                if (this.fileFinder == null)
                {
                    IQueryable<IS57ENC> ies = this.GetEncs();
                    var iep = this.GetEncPermits();
                    this.InitilaiseMappings(this.encList, this.permitList);
                    this.fileFinder = new ENCFileFinder(VolumeLoader.GetProductFolder(ProductTypeName), ies);
                    // Every ENC gets the same finder object so each can locate its own files
                    // through it.
                    foreach (Drasavo.Data.ENC.SQLDB.ENC enc in ies)
                    {
                        enc.ENCFileFinder = this.fileFinder;
                    }
                }
                return this.fileFinder;
            }
        }

        /// <summary>
        /// Runs the same join twice, once selecting ENCs and once selecting permits, so the two
        /// lists line up pair by pair. Index i then links an ENC to its permit in both directions.
        /// With ENCs A and B and permits B and C, both lists hold one entry for B. A repeated cell
        /// name gives one pair per combination, and a later pair's link overwrites an earlier one
        /// on the same object.
        /// </summary>
        private void InitilaiseMappings(List<Drasavo.Data.ENC.SQLDB.ENC> encs, List<Drasavo.Data.ENC.SQLDB.ENCPermit> permits)
        {
            try
            {
                var encPermit = from enc in encs
                                join permit in permits on enc.CellName equals permit.CellName
                                select enc;

                var permitEncs = from enc in encs
                                 join permit in permits on enc.CellName equals permit.CellName
                                 select permit;


                var list1 = encPermit.ToList();
                var list2 = permitEncs.ToList();

                for (int i = 0; i < list1.Count(); i++)
                {
                    list1[i].Permit = list2[i];
                    list2[i].ENC = list1[i];
                }
            }
            catch {}

        }

        /// <summary>
        /// Gets latest version of the file
        /// </summary>
        /// <param name="id">Id telling the system which 
        /// chart to process. It coLd be the SENC index or cell name
        /// This is resolved by the sub class.</param>
        /// <returns>Returns a whole valid parsed cell</returns>
        public override S57Cell FindLatest(long id)
        {
           // The ENCFileFinder property builds the finder and the ENC-permit links on first use,
           // so this call can trigger all loading.
           return  this.ENCFileFinder.FindLatest(id);
        }
        #endregion

        public override void Add(IS57ENC ienc)
        {
            throw new NotImplementedException();
        }

        public override IS57ENC AddedENCFromCatalogueRecord(CatalogRecord insertRecord, IENCProduct productType)
        {
            throw new NotImplementedException();
        }

        public override IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IS57ENC ienc)
        {
            throw new NotImplementedException();
        }

        public override IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IENCProduct productType)
        {
            throw new NotImplementedException();
        }

        public override IENCPermit AddPermit(ENCPermit encPermit, IENCProduct pt)
        {
            throw new NotImplementedException();
        }

        public override void AddProduct(Product product, IENCProduct pt)
        {
            throw new NotImplementedException();
        }

        public override IS57ENC InsertNOAACatRecord(XElement cellElement)
        {
            throw new NotImplementedException();
        }

        public override IS57ENC InsertPRIMARCatRecord(XElement cell)
        {
            throw new NotImplementedException();
        }

        public override void UpdatePRIMARCatRecord(IS57ENC enc, XElement cellElement)
        {
            throw new NotImplementedException();
        }

        public override void UpdatePermitDetails(IENCPermit isqlPermit, ENCPermit permit)
        {
            throw new NotImplementedException();
        }

        public override void UpdateNOAACatRecord(IS57ENC enc, XElement cellElement)
        {
            throw new NotImplementedException();
        }

        public override void UpdateImportHistory(string reference, IENCProduct pt, DateTime dateTime, string comments = null)
        {
            throw new NotImplementedException();
        }

        public override int RunSQL(string sql)
        {
            throw new NotImplementedException();
        }

        public override void Refresh()
        {
            throw new NotImplementedException();
        }

        public override void LogENCAccess(IS57ENC enc, ENCAccessType accessType)
        {
            throw new NotImplementedException();
        }

        public override void Delete(IS57ENC enc, bool forceSave = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Picks the product object by the enum's name: NOAA and PRIMAR have their own types, and
        /// any other value falls back to AVCS. A new instance is made on every call.
        /// </summary>
        public override IENCProduct GetENCProduct(ProductTypeEnum strName)
        {
            // get corresponding product
            IENCProduct iProdType;
            if (string.Equals(strName.ToString(), "NOAA"))
            {
                iProdType = new NoaaProductType();
            }
            else if (string.Equals(strName.ToString(), "PRIMAR"))
            {
                iProdType = new PrimarProductType();
            }
            else
            {
                iProdType = new AvcsProductType();
            }
            return iProdType;
        }

        public override List<IS57ENC> GetPermittedENC()
        {
       
            // Built once: each ENC whose cell name matches a permit in Permits is given that
            // permit and added. An ENC matching two permits is added twice, and the second permit
            // ends up as its Permit.
            if (permittedList == null)
            {
                permittedList = new List<IS57ENC>();
                foreach (ENCPermitMapping encp in this.ENCs.Join(this.Permits, e => e.CellName, p => p.CellName, (e, p) => new ENCPermitMapping(e, p)))
                {
                    Drasavo.Data.ENC.SQLDB.ENC enc = (Drasavo.Data.ENC.SQLDB.ENC)encp.ENC;
                    Drasavo.Data.ENC.SQLDB.ENCPermit permit = (Drasavo.Data.ENC.SQLDB.ENCPermit)encp.Permit;
                    enc.Permit = permit;
                    permittedList.Add(enc);
                }
            }
            return permittedList;
        }

        public override IQueryable<IENCAccessLog> GetEncAccessLogs()
        {
            throw new NotImplementedException();
        }

        public override void Deactivate(IENCPermit sqlPermit)
        {
            throw new NotImplementedException();
        }

        public override void AddUpdate(S57Cell cell, string filePath, string volume)
        {
            throw new NotImplementedException();
        }

        public override void AddBaseCell(ProductTypeEnum type, CatalogRecord baseRecord, string filePath, UsageBand usage)
        {
            throw new NotImplementedException();
        }

        public override void UpdateSENCIndex(IS57ENC enc)
        {
            throw new NotImplementedException();
        }

        public override void Delete(IImportHistory historyItem)
        {
            throw new NotImplementedException();
        }

        public override bool VerifyLineQuery(IS57ENC enc, IEnumerable<GPoint> line)
        {
            return true;
        }
    }
}
