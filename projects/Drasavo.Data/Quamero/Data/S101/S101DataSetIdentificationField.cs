/*
 * Parses a DSID field: after the five bytes of record name and number come text subfields for the
 * encoding, product and data set, then any number of topic category codes. Values are read once in
 * the constructor and exposed through read-only properties, with the topic category list as the
 * one mutable collection.
 */
using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// DSID: record name and number, then the encoding and product specifications, the data set
    /// name, title, reference date (8 characters), language, abstract and edition, and the
    /// repeated topic categories (b11) up to the field terminator.
    /// </summary>
    public class S101DataSetIdentificationField : S101BaseRecordIdentificationField
    {
        private string ensp;
        private string ened;
        private string prsp;
        private string pred;
        private string prof;
        private string dsnm;
        private string dstl;
        private string dsrd;
        private string dslg;
        private string dsab;
        private string dsed;
        private List<DatasetTopicCategory> dstc = new List<DatasetTopicCategory>();

        public S101DataSetIdentificationField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            // offset already stands at 5, set by the base constructor, so the first string begins
            // right after RCNM and RCID; each variable string read stops at its terminator and
            // moves offset past it.
            ensp = fieldArea.GetVariableUTF8String(ref offset);
            ened = fieldArea.GetVariableUTF8String(ref offset);
            prsp = fieldArea.GetVariableUTF8String(ref offset);
            pred = fieldArea.GetVariableUTF8String(ref offset);
            prof = fieldArea.GetVariableUTF8String(ref offset);
            dsnm = fieldArea.GetVariableUTF8String(ref offset);
            dstl = fieldArea.GetVariableUTF8String(ref offset);
            // The reference date is read with a fixed length of 8 instead of scanning for a
            // terminator, so the next variable string starts right after it.
            dsrd = fieldArea.GetUTF8String(ref offset, 8);
            dslg = fieldArea.GetVariableUTF8String(ref offset);
            dsab = fieldArea.GetVariableUTF8String(ref offset);
            dsed = fieldArea.GetVariableUTF8String(ref offset);
            // The remaining bytes up to the field terminator are topic category codes; if none are
            // present the list stays empty.
            while (fieldArea.NotEndOfField(offset))
            {
                dstc.Add((DatasetTopicCategory)fieldArea.GetB11(ref offset));
            }
        }

        public string EncodingSpecification { get { return ensp; } }
        public string EncodingSpecificationEdition { get { return ened; } }
        public string ProductIdentifier { get { return prsp; } }
        public string ProductEdition { get { return pred; } }
        public string ApplicationProfile { get { return prof; } }
        public string DatasetIdentifier { get { return dsnm; } }
        public string DatasetTitle { get { return dstl; } }
        public string DatasetReferenceDate { get { return dsrd; } }
        public string DatasetLanguage { get { return dslg; } }
        public string DatasetAbstract { get { return dsab; } }
        public string DatasetEdition { get { return dsed; } }
        public List<DatasetTopicCategory> DatasetTopicCategories { get { return dstc; } }
    }
}
