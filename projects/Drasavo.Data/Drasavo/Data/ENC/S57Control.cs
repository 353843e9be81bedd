/*
 * Holds one static switch, CleanFilesWhenRequired, which starts true.
 */
using Drasavo.Data.General;

namespace Drasavo.Data.ENC {
  public class S57Control {
    public S57Control() {
    }

    public static bool CleanFilesWhenRequired { get; set; } = true;
  }
}
