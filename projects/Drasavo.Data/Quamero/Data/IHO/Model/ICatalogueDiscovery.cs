/*
 * Describes a catalogue entry by its file name and purpose.
 */
namespace Quamero.Data.IHO.Model
{
    public interface ICatalogueDiscovery
    {
        string FileName { get; }
        string Purpose { get; }
    }
}
