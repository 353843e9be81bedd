using System.IO;

namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// The files of one exchange set folder (names in CM93Files).
    /// </summary>
    public class ExchangeSet
    {
        public ExchangeSet(string baseDir)
        {
            BaseDir = baseDir;
        }

        public string BaseDir { get; }

        public string DictionaryPath => Path.Combine(BaseDir, CM93Files.Dictionary);

        public string AreaPath => Path.Combine(BaseDir, CM93Files.Area);

        public string ProductPath => Path.Combine(BaseDir, CM93Files.Product);

        public string BlobPath => Path.Combine(BaseDir, CM93Files.BaseBlob);

        public string CoveragePath => Path.Combine(BaseDir, CM93Files.Coverage);

        public string CataloguePath => Path.Combine(BaseDir, CM93Files.Catalogue);

        /// <summary>
        /// True when the folder holds the product file and the catalogue.
        /// </summary>
        public bool IsExchangeSet => File.Exists(ProductPath) && File.Exists(CataloguePath);
    }
}
