/*
 * Plain holder for the dataset's topology level and the lexical levels of ATTF and NATF attribute
 * text.
 */
using Quamero.Data.IHO;

namespace Quamero.Data.CM93.Fields
{
    /// <summary>
    /// DATASET STRUCTURE INFORMATION FIELD
    /// </summary>
    public class DataSetStructureInformationField
    {
        public DataStructureTopology DataStructure { get; set; }
        public LexicalLevel LexicalLevelATTF { get; set; }
        public LexicalLevel LexicalLevelNATF { get; set; }
    }
}
