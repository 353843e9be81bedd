/*
 * Wraps an X509Certificate2 passed to the constructor; outside code can read it but not replace
 * it.
 */
using System.Security.Cryptography.X509Certificates;

namespace Drasavo.Data.ENC {
  public class S63Certificate {
    public S63Certificate(X509Certificate2 certificate) {
      this.X509Certificate2 = certificate;
    }

    #region properites

    public X509Certificate2 X509Certificate2 { get; private set; }


    #endregion
  }
}
