/*
 * Declares callbacks for reading a grid value by index, selecting a storm and changing visibility.
 */
namespace Quamero.GFS.SkiaUI;

public delegate float OnGetReading(int x, int y);

public delegate void OnStormSelected(Storm storm);

public delegate void OnVisibilityChanged(bool state);
