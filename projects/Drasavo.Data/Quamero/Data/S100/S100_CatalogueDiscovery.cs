using Drasavo.IO.SHP;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
namespace Quamero.Data.S100
{
    /// <summary>
    /// S100CatalogueDiscovery Details
    /// This is the root element of Catalogue.XML
    /// </summary>
    public class S100_CatalogueDiscovery : ICatalogueDiscovery
    {
        /// <summary>
        /// This public field is separate from the productSpecification property and is never set by
        /// the constructor.
        /// </summary>
        public S100_ProductSpecification ProductSpecification;

        public S100_CatalogueDiscovery()
        {
            // The constructor fills productSpecification and DigitalSignatures so they start
            // non-null; every other member starts at its default.
            productSpecification = new ProductSpecification();
            DigitalSignatures = new List<S100_DigitalSignature>();
        }
   
        public string FileName { get; set; }

  

        public string Purpose { get; set; }
        public string EditionNumber { get; set; }
        public string Scope { get; set; }
        public string VersionNumber { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Element instance [As Constant] 0 or 1 Instances
        /// </summary>
        public ProductSpecification productSpecification { get; set; }


        /// <summary>
        /// Element instance [As Constant] >= 0 Instances
        /// </summary>
        public List<S100_DigitalSignature> DigitalSignatures;

        /// <summary>
        /// Attribute instance [Value] >= 0 Instances
        /// </summary>
        public string DigitalSignatureReference { get; set; }
        /// <summary>
        /// Attribute instance [Value] >= 0 Instances
        /// </summary>
        public bool CompressionFlag { get; set; }
    }
}
