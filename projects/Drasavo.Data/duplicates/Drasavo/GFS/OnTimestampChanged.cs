/*
 * Callback that returns a float reading for grid cell x, y.
 */
namespace Drasavo.GFS
{
    public delegate float OnGetReading(int x, int y);
}
