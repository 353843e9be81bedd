using Drasavo.IO.NMEA.Instruments;
using NMEA;
using Quamero.Data.IHO;
using System;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    /// <summary>
    /// Sentences through the parser into the reading classes the receivers build.
    /// </summary>
    public class SentenceDecodeTests
    {
        private static NMEAStandardSentence Parse(string text)
        {
            return (NMEAStandardSentence)NMEAParser.Parse(text);
        }

        [Fact]
        public void DPT_AddsANegativeOffset_AndTheProprietaryDptReadsTheSame()
        {
            Assert.Equal(12.0, new Dpt(Parse("$SDDPT,12.5,-0.5*00")).Meters, 6);
            Assert.Equal(12.5, new Dpt(Parse("$SDDPT,12.5,0.5*00")).Meters, 6);

            var proprietary = (NMEAProprietarySentence)NMEAParser.Parse("$PSKPDPT,8.2,-0.2,,1*00");
            Assert.Equal(8.0, new Dpt(proprietary.ConvertToNmeaStandardSentence()).Meters, 6);
        }

        [Fact]
        public void MWV_GivesAngleSpeedUnitsAndReference()
        {
            var wind = new Wnd(Parse("$IIMWV,045.0,R,12.5,N,A*00"));

            Assert.Equal(45.0, wind.Angle);
            Assert.Equal(12.5, wind.Speed);
            Assert.Equal("kn", wind.Units);
            Assert.Equal(DirectionReference.Relative, wind.Reference);
            Assert.Equal(DirectionReference.True, new Wnd(Parse("$IIMWV,270,T,7,M,A*00")).Reference);
        }

        [Fact]
        public void TTM_ReadsTheStatusAndUnitLetters()
        {
            var ttm = new TTM(Parse("$RATTM,01,1.5,045.0,T,10.0,090.0,T,0.5,6.0,N,TGT1,L,,120000.00,A*00"));

            Assert.Equal(1, ttm.TargetNumber);
            Assert.Equal(1.5, ttm.TargetDistance);
            Assert.Equal(0.5, ttm.CPA);
            Assert.Equal(6.0, ttm.TCPA);
            Assert.Equal("Lost", ttm.TargetStatus);
            Assert.Equal(UnitType.Nautical, ttm.UnitType);
            Assert.Equal(UnitType.Metric, new TTM(Parse("$RATTM,02,1.5,045.0,T,10.0,090.0,T,0.5,6.0,K,TGT2,T,,120000.00,A*00")).UnitType);
        }

        // A latitude with one decimal of minutes is decoded, and south and west come out negative.
        [Fact]
        public void TLL_WithShortMinutesInTheSouthWest_GivesASignedPosition()
        {
            var tll = new TLL(Parse("$RATLL,02,5030.5,S,00100.25,W,TGT2,120000.00,T,*00"));

            Assert.Equal(-50.508333, tll.Latitude, 5);
            Assert.Equal(-1.004167, tll.Longitude, 5);
            Assert.Equal("TGT2", tll.TargetID);
            Assert.Equal("Tracking", tll.TargetStatus);
        }

        // The RMC time field (hhmmss.ss) stamps the fix with the GPS time of day, not the clock's.
        [Fact]
        public void RMC_TimeField_GivesTheFixItsTimeOfDay()
        {
            var fix = new RMCFix(Parse("$GPRMC,123519.50,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W,A*00"), true, 0, 0, AlertPriority.Unassigned);

            Assert.Equal(new TimeSpan(0, 12, 35, 19, 500), fix.TimeStamp.TimeOfDay);
        }

        // The GGA, GNS and GLL time fields stamp their fixes with the GPS time of day too (the GLL
        // has no position, as its time is set after the position, which needs a panel).
        [Fact]
        public void GGA_GNS_GLL_TimeFields_GiveTheFixesTheirTimeOfDay()
        {
            var time = new TimeSpan(0, 12, 35, 19, 500);
            Assert.Equal(time, new GGAFix(Parse("$GPGGA,123519.50,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*00"), true, 0, 0, null, AlertPriority.Unassigned).TimeStamp.TimeOfDay);
            Assert.Equal(time, new GNSFix(Parse("$GPGNS,123519.50,4807.038,N,01131.000,E,AA,08,0.9,545.4,46.9,,,S*00"), true, 0, 0, null, AlertPriority.Unassigned).TimeStamp.TimeOfDay);
            Assert.Equal(time, new GLLFix(Parse("$GPGLL,,,,,123519.50,A,A*00"), true, 0, 0, AlertPriority.Unassigned).TimeStamp.TimeOfDay);
        }
    }
}
