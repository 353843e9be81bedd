/// <summary>
/// Three tile source kinds: OSM, Google and ArcGis.
/// </summary>
public enum TileType
{
    OSM,
    Google,
    ArcGis
}
