/*
 * Describes a request naming a bucket, input and output folders, and a file.
 */
namespace Quamero.Core.AWS
{
    public interface IPayload
    {
        string BucketName { get; set; }
        string Folder { get; set; }
        string OutputFolder { get; set; }
        string FileName { get; set; }
    }
}
