using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Xunit;
using TestFolders = Drasavo.Data.Tests.Part002.ENCDatabaseTests.TestFolders;

namespace Drasavo.Data.Tests.Part002
{
    // SencCompiler.TheSencCompiler is shared with the daily update test.
    [Collection("Daily update")]
    public class SencCompilerTests
    {
        // The compiler as GlobeViewer.InitialiseS57ENCDisplay makes and starts it takes the update of
        // two cells that no view has shown (as the downloaders queue them): each gets its SENC and
        // summary, so it counts as compiled, and its decode results.
        [Fact]
        public void StartedCompilerWritesTheSENCOfTheCellsItTakes()
        {
            var folders = new TestFolders(Directory.CreateTempSubdirectory().FullName);
            ENCDatabaseTests.ImportCellWithUpdate(folders, serial: false);
            ENCDatabaseTests.ImportCellWithUpdate(folders, serial: false, cell: "GB5X02SE");
            var db = new S57DBManager(folders);
            var compiler = new SencCompiler(db);
            var compiled = new CountdownEvent(2);
            compiler.OnCompileENCCompleted = (enc, results) => compiled.Signal();
            compiler.Run(false);
            var cells = db.ENCs.ToList().ToDictionary(enc => enc, enc => new List<S63ImportResult>());
            try
            {
                foreach (var cell in cells)
                    compiler.AddENCToCompileQueue(cell.Key, cell.Value);
                // Within the compiler's 15 s poll.
                Assert.True(compiled.Wait(TimeSpan.FromSeconds(40)));
            }
            finally
            {
                compiler.ShutDown();
            }

            Assert.Equal(2, cells.Count);
            foreach (var cell in cells)
            {
                // Compiled only with its summary, SENC/<cell>.jeix.
                Assert.True(cell.Key.IsCompiledToSENC);
                Assert.True(File.Exists(Path.Combine(db.SENCFolder, cell.Key.CellName + ".senc")));
                Assert.Contains(cell.Value, r => r.Item.StartsWith("Decode base cell") && r.S63ErrorCode == S63ErrorCode.NoError);
            }
        }

        // A licence change shuts the first compiler down before it makes the next: its thread, asleep
        // in its 15 s poll when ShutDown stops waiting, ends when it wakes instead of polling on.
        [Fact]
        public void ShutDownEndsTheCompilersThread()
        {
            var compiler = new SencCompiler(new S57DBManager(new TestFolders(Directory.CreateTempSubdirectory().FullName)));
            compiler.Run(false);
            Thread.Sleep(1000);

            compiler.ShutDown();
            Thread.Sleep(11000);

            Assert.Equal(CompilerState.Idle, compiler.State);
        }

        // Reset while the thread sleeps in its poll: the thread Reset starts keeps the compiler
        // running when the dropped one wakes and ends.
        [Fact]
        public void ResetCompilerStaysRunningWhenTheDroppedThreadEnds()
        {
            var compiler = new SencCompiler(new S57DBManager(new TestFolders(Directory.CreateTempSubdirectory().FullName)));
            compiler.Run(false);
            Thread.Sleep(1000);

            compiler.Reset();
            Thread.Sleep(11000);

            Assert.Equal(CompilerState.Running, compiler.State);
            compiler.ShutDown();
        }

        // The chart downloaders queue their cells each from its own thread: every cell keeps its
        // results.
        [Fact]
        public void CellsQueuedFromSeveralThreadsAllKeepTheirResults()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var compiler = new SencCompiler(new S57DBManager(new TestFolders(folder)));
            System.Threading.Tasks.Task.WaitAll(Enumerable.Range(0, 4).Select(t => System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 20000; i++)
                    compiler.AddENCToCompileQueue(new Drasavo.Data.ENC.SQLDB.ENC(folder, folder, null) { ID = t * 20000 + i }, new List<S63ImportResult>());
            })).ToArray());

            Assert.Equal(80000, compiler.ResultsDictionary.Count);
        }
    }
}
