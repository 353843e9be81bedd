/*
 * Result shape: a success flag plus a message about the outcome.
 */
namespace Quamero.Core.AWS
{
    public interface IResponse
    {
        bool Success { get; set; }
        string Message { get; set; }
    }
}
