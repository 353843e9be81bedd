using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Utils.HelperClasses;
using Quamero.WebApi.Stubs;
using Xunit;

namespace Drasavo.Data.Tests.Part007
{
    // SencCompiler.TheSencCompiler and MachineInfo.Impersonate are shared: nothing runs beside it.
    [CollectionDefinition("Daily update", DisableParallelization = true)]
    public class DailyUpdateCollection
    {
    }

    [Collection("Daily update")]
    public class AutomaticDataUpdaterTests
    {
        // The chart database and its compiler as GlobeViewer.InitialiseS57ENCDisplay makes and starts them, and
        // the daily update as MainWindow starts it over that database. The update asks the stand-in
        // for its licence (refused), waits for the compiler, finishes and waits for the next day.
        [Fact]
        public void DailyUpdateFinishesItsCycleAndWaitsForTheNext()
        {
            using (var server = new QuameroWebApiServer())
            {
                var db = new S57DBManager(new FolderLookUp(Directory.CreateTempSubdirectory().FullName));
                var compiler = new SencCompiler(db);
                compiler.Run(false);
                var manager = new OnlineDataUpdateManager(db) { VesselDataUri = server.VesselDataUri };
                manager.WebClient.BaseAddress = server.BaseAddress;
                var progress = new ConcurrentQueue<string>();
                manager.OnProgressChanged = (s, e) => progress.Enqueue(e.UserState?.ToString() ?? "");
                var updater = new AutomaticDataUpdater(manager);
                AutomaticDataUpdaterStatus status;
                try
                {
                    // No registry here: the machine id the client sends is given.
                    MachineInfo.Impersonate = "test-machine";
                    updater.Startup();
                    // The first check comes after the 30 s wait, the compiler answers within 15 s.
                    for (int i = 0; i < 900 && !(progress.Any(m => m.StartsWith("Automatic Updates completed")) && updater.AutomaticDataUpdaterStatus == AutomaticDataUpdaterStatus.Waiting); i++) Thread.Sleep(100);
                    status = updater.AutomaticDataUpdaterStatus;
                }
                finally
                {
                    updater.ShutDown();
                    compiler.ShutDown();
                    MachineInfo.Impersonate = null;
                }

                Assert.NotEmpty(server.RefusedSignIns);
                Assert.Contains(progress, m => m.StartsWith("Automatic Updates completed"));
                Assert.Equal(AutomaticDataUpdaterStatus.Waiting, status);
            }
        }
    }
}
