/*
 * Declares delegate types for asynchronous S-102 image generation, alone or paired with an S-104
 * dataset, and for compiling an S-101 ENC model. It also declares cache interfaces that extend the
 * cell model loader.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100.Common;
using Quamero.Data.S101;
using Quamero.Data.S101.Portrayal_Catalogue;
using System.Threading.Tasks;

namespace Quamero.Data.S100
{
    public delegate Task GenerateS102Image(S100_DatasetDiscovery s102ds);

    public delegate Task GenerateS102Images(S100_DatasetDiscovery s102ds, S100_DatasetDiscovery S104ds);

    /// <summary>
    /// The caller may leave featureList as null, since it defaults to null.
    /// </summary>
    public delegate bool CompileENC(S101ENCDataModel enc, System.Collections.Generic.List<string> featureList = null);
}

namespace Quamero.Data.S100.Common
{
    /// <summary>
    /// Adds Clean and Clear to the loader contract; IS101Cache builds on it with model lookup and
    /// the catalogue manager.
    /// </summary>
    public interface IS100Cache : ICellDataModelLoader
    {
        void Clean();
        void Clear();
    }

    public interface IS101Cache : IS100Cache, ICellDataModelLoader
    {
        /// <summary>
        /// Get cached model
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="tryLoadFromSENC"></param>
        /// <returns></returns>
        S101ENCDataModel GetModel(S101CellInfo cell, bool tryLoadFromSENC = true);

        S101CatalogueManager S101CatalogueManager { get; }
    }
}
