using Drasavo.IO.XML;
using Drasavo.IO.XML.Specific;
namespace Quamero.Data.S100
{

    /// <summary>
    /// DigitalSignatureValue Details
    /// Subelement Of DigitalSignatures
    /// Found In Catalogue.XML
    /// </summary>
    public partial class S100_DigitalSignatureValue : FormatElement
    {
        /// <summary>
        /// Element instance [As Constant] 0 or 1 Instances
        /// </summary>
        public S100_Signature Signature;

        /// <summary>
        /// Element instance [As Constant] 0 or 1 Instances
        /// </summary>
        public S100_CanonicalizationMethod CanonicalizationMethod;

        /// <summary>
        /// Element instance [As Constant] 0 or 1 Instances
        /// </summary>
        public S100_SignatureMethod SignatureMethod;

        /// <summary>
        /// Element instance [As Referential] >= 0 Instances
        /// </summary>
        public S100_Reference Reference;

        /// <summary>
        /// Element instance [As LeafText] 0 or 1 Instances
        /// </summary>
        public S100_SignatureValue SignatureValue;

        /// <summary>
        /// Element instance [As Referential] 0 or 1 Instances
        /// </summary>
        public S100_KeyInfo KeyInfo;


    }

}
