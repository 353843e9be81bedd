/*
 * Maps one root folder to fixed subfolders for each chart product, plus database and GIS folders
 * and an UNDEFINED fallback. Every path is recomputed from RootFolder on each read, so changing
 * RootFolder moves all of them at once.
 */
using Drasavo.Data.ENC.OEMProcesses;

using System.IO;

namespace Drasavo.Data.ENC.SQLDB
{
    public class FolderLookUp : IFolderLookup
    {

        public FolderLookUp(string rootFolder)
        {
            RootFolder = rootFolder;

        }

        /// <summary>
        /// Must be set before any folder property is read, because a null root makes Path.Combine
        /// throw.
        /// </summary>
        public string RootFolder { get; set; }
        public string AVCSFolder { get { return Path.Combine(RootFolder, "AVCS"); } }
        public string NOAAFolder { get { return Path.Combine(RootFolder, "NOAA"); } }
        public string ARCSFolder { get { return Path.Combine(RootFolder, "ARCS"); } }
        public string AUSFolder { get { return Path.Combine(RootFolder, "AUS"); } }
        public string NZFolder { get { return Path.Combine(RootFolder, "NZ"); } }
        public string UndefinedFolder { get { return Path.Combine(RootFolder, "UNDEFINED"); } }
        public string DatabaseFolder { get { return Path.Combine(RootFolder, "Database"); } }
        public string GISFolder { get { return Path.Combine(RootFolder, "GIS_Layers"); } }
        public string PRIMARFolder { get { return Path.Combine(RootFolder, "PRIMAR"); } }

        /// <summary>
        /// Product types without a case here, including any value not named in the enum, fall back
        /// to the UNDEFINED folder instead of failing.
        /// </summary>
        public string GetProductFolder(ProductTypeEnum productType)
        {
            string path = string.Empty;
            switch (productType)
            {
                case ProductTypeEnum.AVCS:
                    path = AVCSFolder;
                    break;
                case ProductTypeEnum.PRIMAR:
                    path = PRIMARFolder;
                    break;
                case ProductTypeEnum.NOAA:
                    path = NOAAFolder;
                    break;
                case ProductTypeEnum.ARCS:
                    path = ARCSFolder;
                    break;
                case ProductTypeEnum.AUS:
                    path = AUSFolder;
                    break;
                case ProductTypeEnum.NZ:
                    path = NZFolder;
                    break;
                default:
                    path = UndefinedFolder;
                    break;
            }
            return path;
        }

        /// <summary>
        /// The hardware ID is read from S63ProtectionScheme on every access rather than being
        /// stored.
        /// </summary>
        public string HWID => S63ProtectionScheme.HWID;
    }


}
