/*
 * Pairs an imported item's name with the S63ErrorCode it produced; both can still be set after
 * construction.
 */
namespace Drasavo.Data.ENC {
  public class S63ImportResult {
    public S63ImportResult(string item, S63ErrorCode error) {
      this.Item = item;
      this.S63ErrorCode = error;
    }

    public string Item { get; set; }

    public S63ErrorCode S63ErrorCode { get; set; }
  }
}
