/*
 * Three logging callback signatures: an error with an exception, an error message alone, and
 * information. Each takes a message and trailing arguments.
 */
namespace Drasavo.Data.Utils
{
    public delegate void OnLogError(System.Exception ex, string msg, params object[] args);
    public delegate void OnLogErrorMsg(string msg, params object[] args);
    public delegate void OnLogInformation(string msg, params object[] args);
}
