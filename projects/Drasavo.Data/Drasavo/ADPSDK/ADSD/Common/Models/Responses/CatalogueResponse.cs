/*
 * Reply to a catalogue query; Catalogue starts as a new instance, not null.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class CatalogueResponse : ViewerApiResponse
    {
        public Catalogue Catalogue { get; set; } = new Catalogue();
    }
}
