using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Quamero;
using Xunit;

namespace Drasavo.Data.Tests.Part007
{
    // AppConfig's option gates (IsInstrumentsEnabled, IsWebAPIEnabled, ... in Drasavo.UI.Utils, a WPF
    // project) each ask S63ProtectionScheme.GetOptionIsEnabled for one Option with the stored licence.
    [Collection("MachineInfo.Impersonate")]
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

        [Fact]
        public void TheAddedOptionsAreReadInsideTheLicencesOptionBits()
        {
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                // No registry here: the machine id is given. Without a licence the 32 option bits are clear.
                MachineInfo.Impersonate = "test-machine";

                Assert.False(S63ProtectionScheme.GetOptionIsEnabled(Option.Multithreaded));
                Assert.False(S63ProtectionScheme.GetOptionIsEnabled(Option.S57Migration));
                Assert.False(S63ProtectionScheme.GetOptionIsEnabled(Option.TrackingOptionAllowed));
                listener.Flush();
                Assert.DoesNotContain("ArgumentOutOfRangeException", log.ToString());
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                MachineInfo.Impersonate = null;
            }
        }
    }
}
