using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using System.Collections.Generic;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100
{
    /// <summary>
    /// GML features and geometries carry a GML identifier alongside the cell feature data.
    /// </summary>
    public interface IGMLItem : ICellFeature
    {
        string GMLID { get; set; }
    }

    public interface IGMLFeature : IGMLItem, ICellFeature
    {
        /// <summary>
        /// Since DSD is not a principal part of cell informaiton,
        /// besides application need to load the production cell,
        /// use cell name to dynamically locate suitable file path.
        /// </summary>
        string CellName { get; set; }

        /// <summary>
        /// Geometries keyed by string.
        /// </summary>
        Dictionary<string, IGM_Object> Geometries { get; set; }
    }

    /// <summary>
    /// A geometry object that is also a database item, so it can be stored in the binary database.
    /// </summary>
    public interface IGM_Object : IDBItem, IGMLItem, ICellFeature
    {
        ulong Identifier { get; set; }
        
        Shape Shape { get;}
    }
}
