/*
 * Checks the piracy attack XML round trip and the Processing state gate. A non-attack object does
 * not end up in the XML, and malformed XML leaves the loaded attack in place.
 */
using System;
using System.Linq;
using Drasavo.OEM.DataModel;
using Xunit;

namespace Drasavo.Data.Tests.Part004
{
    public class PiracyAndProcessingTests
    {
        [Fact]
        public void PiracyAttacksRoundTripThroughXml()
        {
            var attacks = new PiracyAttackCollection();
            attacks.Add(new PiracyAttack { AttackNumber = "2024-017", VesselName = "MV Test", Latitude = 12.5, Longitude = 45.25, AttackDate = new DateTime(2024, 3, 1) });
            attacks.Add((object)"not an attack");

            var copy = new PiracyAttackCollection();
            copy.LoadFromString(attacks.GetXML());

            var a = Assert.Single(copy);
            Assert.Equal("2024-017", a.AttackNumber);
            Assert.Equal(45.25, a.Longitude);

            copy.LoadFromString("<broken");
            Assert.Single(copy);
        }

        [Fact]
        public void OnlyIdleHandsOverTheProcessingState()
        {
            Assert.Equal(ProcessingStatus.Idle, Processing.Current);
            // busy and other are two different non-Idle states, so the enum must have at least
            // three values.
            var busy = Enum.GetValues<ProcessingStatus>().First(s => s != ProcessingStatus.Idle);
            var other = Enum.GetValues<ProcessingStatus>().Last(s => s != ProcessingStatus.Idle && s != busy);
            try
            {
                Assert.Equal(busy, Processing.RequestStateChange(busy));
                // While busy, a request for another state is refused and busy is returned.
                Assert.Equal(busy, Processing.RequestStateChange(other));
            }
            finally
            {
                // Requesting Idle releases the state, and doing it in finally leaves Idle for
                // later tests.
                Assert.Equal(ProcessingStatus.Idle, Processing.RequestStateChange(ProcessingStatus.Idle));
            }
        }
    }
}
