using System;
using System.Linq;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Quamero;
using Xunit;

namespace Drasavo.Data.Tests.Part007
{
    // AppConfig's option gates (IsInstrumentsEnabled, IsWebAPIEnabled, ... in Drasavo.UI.Utils, a WPF
    // project) each ask S63ProtectionScheme.GetOptionIsEnabled for one Option with the stored licence.
    public class LicenceGateTests
    {
        [Fact]
        public void WithoutALicenceNoPurchasedOptionIsEnabled()
        {
            byte[] saved = S63ProtectionScheme.CypherBytes;
            try
            {
                // AppConfig.S63Licence hands on an empty array when no licence is stored.
                S63ProtectionScheme.CypherBytes = new byte[0];

                var enabled = Enum.GetValues<Option>().Where(S63ProtectionScheme.GetOptionIsEnabled).ToList();

                Assert.Empty(enabled);
            }
            finally
            {
                S63ProtectionScheme.CypherBytes = saved;
            }
        }
    }
}
