using System;
using Drasavo.OEM.DataModel;
using Xunit;

namespace Drasavo.Data.Tests.Part004
{
    public class ENCSystemTests
    {
        // The expiry comes only out of a licence that decrypts against the machine id: a short or
        // foreign key leaves it unset.
        [Fact]
        public void LicenceThatDoesNotDecodeHasNoExpiry()
        {
            Assert.Equal(default(DateTime), new ENCSystem { MachineID = "M1", Licence = "0A1B" }.LicenseExpiry);
            Assert.Equal(default(DateTime), new ENCSystem { MachineID = "M1", Licence = new string('7', 48) }.LicenseExpiry);
            Assert.Equal(default(DateTime), new ENCSystem { MachineID = null, Licence = new string('7', 48) }.LicenseExpiry);
        }
    }
}
