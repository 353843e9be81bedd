/*
 * Read-only contract exposing only a cell's name.
 */
namespace Drasavo.Data.ENC
{
    public interface ICellInfo
    {
        string Name { get; }
    }
}
