/*
 * Saves a RouterConfig and loads it into a second instance, then compares the settings, the serial
 * port list and the source ID. It also checks that loading from a folder with no file keeps the
 * values already set and the default multicast address.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.IO;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class RouterConfigTests
    {
        private static string NewFolder()
        {
            // The Instrumentation folder is not created here; the file-exists assertion shows
            // SaveToFile creates it.
            return Path.Combine(Path.GetTempPath(), "rc023_" + Guid.NewGuid().ToString("N"), "Instrumentation");
        }

        [Fact]
        public void SaveToFile_ThenLoadFromFile_GivesTheSavedSettings()
        {
            string folder = NewFolder();
            var config = new RouterConfig() { ConfigFolder = folder, Src = "EC", DesignationID = "0002", AisEnabled = true, GNSSSignalTimeout = 25, AisActivateRange = 3.5, MulticastAddress = "239.1.2.3" };
            config.NmeaSerialPortConfigList.Add(new NmeaSerialPortConfig() { Name = "COM3", BaudeRate = 38400, SensorMapping = NmeaSensor.AIS });
            int saved = 0;
            // Counts OnSave calls; one save must raise it exactly once.
            config.OnSave += () => saved++;

            config.SaveToFile();
            // The loading instance is given a different Src, EI, from the saved EC, so the source
            // ID assertion shows which value wins.
            var loaded = new RouterConfig() { ConfigFolder = folder, Src = "EI" };
            loaded.LoadFromFile();

            Assert.Equal(1, saved);
            Assert.True(File.Exists(Path.Combine(folder, RouterConfig.FileName)));
            Assert.True(loaded.AisEnabled);
            Assert.Equal(25, loaded.GNSSSignalTimeout);
            Assert.Equal(3.5, loaded.AisActivateRange);
            Assert.Equal("239.1.2.3", loaded.MulticastAddress);
            // The talker comes from the mode of this start, the designation from the file.
            Assert.Equal("EI0002", loaded.GetSrcID());
            Assert.Equal(38400, loaded.LookUpNmeaSerailPortConfig("COM3").BaudeRate);
            // Exactly AIS, the sensor mapped to the one saved serial port.
            Assert.Equal(new[] { NmeaSensor.AIS }, loaded.AvailableSensors);
            Assert.Equal(folder, loaded.ConfigFolder);
        }

        [Fact]
        public void LoadFromFile_WithNoFile_KeepsTheDefaults()
        {
            var config = new RouterConfig() { ConfigFolder = NewFolder(), GyroSignalTimeout = 7 };

            config.LoadFromFile();

            // With no file, a value set before the load is kept rather than reset.
            Assert.Equal(7, config.GyroSignalTimeout);
            Assert.Equal("238.0.0.1", config.MulticastAddress);
        }
    }
}
