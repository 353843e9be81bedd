/*
 * Holds a feature's cell name, an identifier string and a dictionary of named geometry objects,
 * which starts empty.
 */
using System.Collections.Generic;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100;

/// <summary>
/// Represents a GML feature.
/// </summary>
public class GMLFeature : IGMLItem, ICellFeature
{
    public string CellName { get; set; }

    public string GMLID { get; set; }
    public Dictionary<string, IGM_Object> Geometries { get; set; } = [];
}
