using System;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.CM93.Fields
{
    
    /// <summary>
    /// BASIC DATASET-ID. FIELD.
    /// </summary>
    public class DataSetIdentificationField : IDataSetIdentifier
    {
        /// <summary>
        /// Values of this field come straight from the dataset's identification record.
        /// </summary>
        public ExchangePurpose ExchangePurpose { get; set; }
        public int IntendedUsage { get; set; }
        public string DataSetName { get; set; }
        public string EditionNumber { get; set; }
        public string UpdateNumber { get; set; }
        public DateTime UpdateApplicationDate { get; set; }
        public DateTime IssueDate { get; set; }
        public string S57EditionNo { get; set; }
        public byte ProductSpecification { get; set; }
        public string ProductSpecificationEditionNo { get; set; }
        public byte ApplicationProfileEdition { get; set; }
        public int ProducingAgency { get; set; }
        /// <summary>
        /// Truncates ProducingAgency to 16 bits; agencies above 65535 wrap.
        /// </summary>
        public ushort AGEN => (ushort) ProducingAgency;
        public string Comment { get; set; }
        
        /// <summary>
        /// Only control the Product Specification for this. Since the deny-bits must be controlled in the decryption.
        /// </summary>
        public bool IsRoutingCell => ProductSpecification == 190;
    }
}
