/*
 * Reply to a file or directory ingest; IngestResult starts as a new instance, not null.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class IngestResponse : ViewerApiResponse
    {
        public IngestResult IngestResult { get; set; } = new IngestResult();
    }
}
