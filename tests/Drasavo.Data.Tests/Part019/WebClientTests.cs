/*
 * Runs the web client and EndsManager against an in-process QuameroWebApiServer, which each test
 * disposes through a using block. Track logs put for today and yesterday must come back grouped by
 * day. EndsManager must report no licence, or log No Licence from GetUpdates, when the server
 * refuses the sign-in. A manager given VesselDataUri must find PRODUCTS.TXT in the server's data
 * folder. MachineInfo.Impersonate and Trace.Listeners are static, so the tests that change them
 * restore them in finally, where every EndsManager is also shut down.
 */
using Drasavo.Data.ENC.SQLDB;
using Quamero.Data.DataModel;
using Quamero.Ends.WebClient;
using Quamero.WebApi.Stubs;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part019
{
    // MachineInfo.Impersonate is shared with LicenceGateTests: the two classes do not run at once.
    [Collection("MachineInfo.Impersonate")]
    public class WebClientTests
    {
        [Fact]
        public async Task PutTrackLog_ThenGetTrackLog_ReturnsThePositionsByDay()
        {
            using (var server = new QuameroWebApiServer())
            {
                var client = new WebClient { BaseAddress = server.BaseAddress };
                var today = new TrackLog("9074729", 50.95f, 1.35f, 45f, 12.5f, "Quamero Vessel Tracking");
                var yesterday = new TrackLog("9074729", 50.80f, 1.10f, 40f, 12f, "Quamero Vessel Tracking", DateTime.UtcNow.AddDays(-1));

                Assert.Equal(System.Net.HttpStatusCode.OK, (await client.PutTrackLog(today)).StatusCode);
                Assert.Equal(System.Net.HttpStatusCode.OK, (await client.PutTrackLog(yesterday)).StatusCode);

                // Three days back covers both logs; the days come oldest first, so yesterday's
                // 50.80 is at index 0 and today's 50.95 at index 1, and TimeToLiveMins must
                // round-trip unchanged.
                var days = client.GetTrackLog("9074729", 3);
                Assert.Equal(2, days.Count);
                Assert.Equal(50.80f, days[0][0].Latitude);
                Assert.Equal(50.95f, days[1][0].Latitude);
                Assert.Equal(today.TimeToLiveMins, days[1][0].TimeToLiveMins);
                // A vessel id with no logs yields an empty list, not null and not an error.
                Assert.Empty(client.GetTrackLog("other", 3));
            }
        }

        [Fact]
        public async Task EndsManager_IsLicenced_IsFalse_WhenTheLicenceServerRefuses()
        {
            using (var server = new QuameroWebApiServer())
            {
                var manager = new EndsManager(null);
                try
                {
                    // No registry here: the machine id the client sends is given.
                    Drasavo.Data.ENC.OEMProcesses.MachineInfo.Impersonate = "test-machine";
                    manager.WebClient.BaseAddress = server.BaseAddress;
                    // The impersonated id and the server address must both be set before
                    // IsLicenced, since the sign-in is sent from that call.
                    Assert.False(await manager.IsLicenced());
                    // RefusedSignIns proves the request reached the server and was refused, so the
                    // false answer is not merely a failed connection.
                    Assert.NotEmpty(server.RefusedSignIns);
                }
                finally
                {
                    Drasavo.Data.ENC.OEMProcesses.MachineInfo.Impersonate = null;
                    manager.Shutdown();
                }
            }
        }

        [Fact]
        public void EndsManager_FetchesFromTheVesselDataSiteItIsGiven()
        {
            using (var server = new QuameroWebApiServer())
            {
                Directory.CreateDirectory(Path.Combine(server.DataFolder, "AVCS", "INFO", "2024", "2"));
                File.WriteAllText(Path.Combine(server.DataFolder, "AVCS", "INFO", "2024", "2", "PRODUCTS.TXT"), ":DATE 20240111 12:00");
                // As GlobeViewer.ENDSClient makes it: over the chart database, with AppConfig.VesselDataUri.
                var manager = new EndsManager(new S57DBManager(new FolderLookUp(Directory.CreateTempSubdirectory().FullName))) { VesselDataUri = server.VesselDataUri };
                try
                {
                    // The folder is named 2, not 02, so the download manager must build the month
                    // part of the path without a leading zero to find the file.
                    Assert.True(manager.CreateQuameroDownloadManager().ProductsTxtExists(2024, 2));
                }
                finally
                {
                    manager.Shutdown();
                }
            }
        }

        [Fact]
        public void EndsManager_GetUpdates_AnswersNoLicence_WhenTheLicenceServerRefuses()
        {
            using (var server = new QuameroWebApiServer())
            {
                // The daily update (AutomaticDataUpdater -> OnlineDataUpdateManager.UpdateAsync) runs GetUpdates.
                var manager = new EndsManager(null) { VesselDataUri = server.VesselDataUri };
                var log = new StringWriter();
                var listener = new TextWriterTraceListener(log);
                // Trace.Listeners is global, so this listener is added only for this test and
                // removed in finally, before other tests write to it.
                Trace.Listeners.Add(listener);
                try
                {
                    Drasavo.Data.ENC.OEMProcesses.MachineInfo.Impersonate = "test-machine";
                    manager.WebClient.BaseAddress = server.BaseAddress;
                    manager.GetUpdates();
                    // The writer is flushed before it is read, so the No Licence line is in the
                    // text that the assertion checks.
                    listener.Flush();
                    Assert.Contains("No Licence", log.ToString());
                }
                finally
                {
                    Trace.Listeners.Remove(listener);
                    Drasavo.Data.ENC.OEMProcesses.MachineInfo.Impersonate = null;
                    manager.Shutdown();
                }
            }
        }
    }
}
