using System.Collections.Generic;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The S-100 record names and their respective values as defined in
    /// Table 13.2-A (PART 13 – S-100 Data Dictionary, Page 34).
    /// </summary>
    public enum RecordName : byte
    {
        /// <summary>
        /// Data Set General Information.
        /// </summary>
        DataSetGeneralInformation = 10,

        /// <summary>
        /// Data Set Geographic Reference.
        /// </summary>
        DataSetGeographicReference = 20,
        
        /// <summary>
        /// Data Set History.
        /// </summary>
        DataSetHistory = 30,
        
        /// <summary>
        /// Data Set Accuracy.
        /// </summary>
        DataSetAccuracy = 40,
        
        /// <summary>
        /// Catalogue Directory.
        /// </summary>
        CatalogueDirectory = 50,
        
        /// <summary>
        /// CatalogueCross-reference.
        /// </summary>
        CatalogueCrossReference = 60,
        
        /// <summary>
        /// Data Dictionary Definition.
        /// </summary>
        DataDictionaryDefinition = 70,
        
        /// <summary>
        /// Data Dictionary Domain Values.
        /// </summary>
        DataDictionaryDomain = 80,
        
        /// <summary>
        /// Data Dictionary Schema
        /// </summary>
        DataDictionarySchema = 90,
        
        /// <summary>
        /// Features
        /// </summary>
        Feature = 100,
        
        /// <summary>
        /// Vector Isolated Node.
        /// </summary>
        VectorIsolatedNode = 110,
        
        /// <summary>
        /// Vector Connected Node
        /// </summary>
        VectorConnectedNode = 120,
        
        /// <summary>
        /// Vector Edge.
        /// </summary>
        VectorEdge = 130,
        
        /// <summary>
        /// Vector Face (polygon).
        /// </summary>
        VectorFace = 140,

        // --- the S-57 two-letter record names (RCNM) and other names the parts use for the same codes
        DS = DataSetGeneralInformation,
        DP = DataSetGeographicReference,
        DH = DataSetHistory,
        DA = DataSetAccuracy,
        CD = CatalogueDirectory,
        CR = CatalogueCrossReference,
        ID = DataDictionaryDefinition,
        IO = DataDictionaryDomain,
        IS = DataDictionarySchema,
        FE = Feature,
        VI = VectorIsolatedNode,
        VC = VectorConnectedNode,
        VE = VectorEdge,
        VF = VectorFace,
        FE_Feature = Feature,
        IsolatedNode = VectorIsolatedNode,
        ConnectedNode = VectorConnectedNode,
        // CM93 arcs are edges; CM93 node and 3-D records start as isolated nodes.
        Vector = VectorEdge,
        Pointers = VectorIsolatedNode,
    }
}
