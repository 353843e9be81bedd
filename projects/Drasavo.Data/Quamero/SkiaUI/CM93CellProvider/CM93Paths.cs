/*
 * Fixed folder and file names under a CM93 root. CM93Licences reads the two folder names.
 */
namespace Quamero.SkiaUI.CM93CellProvider
{
  public class CM93Paths
  {
    public const string ExchangeSetsDir = "DATA_SETS";
    public const string LicencesDir = "LICENCES";
    public const string UserKey = "User.usr";
    public const string DbName = "CM93.db";
  }
}
