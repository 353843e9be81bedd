using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Drasavo.Data.Tests.Part035;
using Drasavo.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part020
{
    public class GFSDownLoadTests
    {
        /// <summary>
        /// Stands in for the GRIB filter service on 127.0.0.1: answers every request with the
        /// bytes given (or chosen by its path and query) and remembers the path and query asked for.
        /// </summary>
        private sealed class FilterServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public FilterServer(byte[] body) : this(url => body)
            {
            }

            public FilterServer(Func<string, byte[]> answer)
            {
                // Binding to port 0 makes the OS choose a free port; the probe is stopped again so
                // the HttpListener below can take that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                BaseAddress = $"http://127.0.0.1:{port}";
                // HttpListener prefixes must end with "/", and this one matches any path on the
                // port.
                listener.Prefixes.Add(BaseAddress + "/");
                listener.Start();
                // Requests are served one at a time on a background task until the listener is
                // closed by Dispose. RawUrl holds only the path and query, so tests compare
                // LastRequest against strings that start with "/".
                Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        var context = await listener.GetContextAsync();
                        LastRequest = context.Request.RawUrl;
                        byte[] body = answer(LastRequest);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
            }

            public string BaseAddress { get; }

            public string LastRequest { get; private set; }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void GetGrib_SavesTheFilteredForecastStepFromTheService()
        {
            byte[] grib = GribTestFiles.Grib2(2, 2, 6, 3, 2, 50, 0, 1, 0x40, new float[] { 1, 2, 3, 4, 5, 6 }, 0);
            using var server = new FilterServer(grib);
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var download = new GFSDownLoad { BaseAddress = server.BaseAddress };
            download.Initialise(root);

            // Trace of the expected query: step 6 becomes f006 in the file name and "06" in the
            // saved name, -80 and 18 become leftlon and rightlon, 67 and 0 become toplat and
            // bottomlat, and date "20240305" with run 0 gives dir /gfs.20240305/00/atmos, sent
            // URL-encoded with %2F. Each level and variable adds its own "=on" pair.
            string file = download.GetGrib("NorthAtlantic", 6, -80, 18, 67, 0, "20240305", GribModel.GFS050,
                new[] { GribLevel.lev_10_m_above_ground }, new[] { GribFilter.var_UGRD });

            Assert.Equal(Path.Combine(root, "Weather", "NorthAtlantic06.Grb"), file);
            Assert.Equal(grib, File.ReadAllBytes(file));
            Assert.Equal("/cgi-bin/filter_gfs_0p50.pl?file=gfs.t00z.pgrb2full.0p50.f006&lev_10_m_above_ground=on&var_UGRD=on"
                + "&subregion=&leftlon=-80&rightlon=18&toplat=67&bottomlat=0&dir=%2Fgfs.20240305%2F00%2Fatmos", server.LastRequest);
        }

        [Fact]
        public void ProcessAll_AppendsTheWaveForecastToTheRegionsGrib()
        {
            // only the first forecast step of each model has data; the empty later steps are skipped
            byte[] wind = GribTestFiles.Grib2(2, 2, 0, 2, 2, 50, 0, 1, 0x40, new float[] { 1, 2, 3, 4 }, 0);
            byte[] wave = GribTestFiles.Grib2(0, 3, 0, 2, 2, 50, 0, 1, 0x40, new float[] { 5, 6, 7, 8 }, 0);
            // Only the f000 step gets data: later steps get an empty body and must be skipped.
            // URLs containing "gfswave" get the wave message and all other URLs get the wind
            // message.
            using var server = new FilterServer(url => !url.Contains(".f000") ? new byte[0] : url.Contains("gfswave") ? wave : wind);
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var download = new GFSDownLoad { BaseAddress = server.BaseAddress };
            download.Initialise(root);
            download.DownloadFile = WeatherFile.World;

            download.ProcessAll();

            using var zip = ZipFile.OpenRead(Path.Combine(root, "Weather", "World.zip"));
            using var grib = new MemoryStream();
            zip.GetEntry("World.Grb").Open().CopyTo(grib);
            // The wind message is written first and the wave message is appended after it in
            // World.Grb inside World.zip.
            Assert.Equal(wind.Concat(wave), grib.ToArray());
        }

        [Fact]
        public void HycomDownload_RegionAcrossTheZeroMeridian_AsksForAnAscendingLongitudeRange()
        {
            using var server = new FilterServer(Encoding.ASCII.GetBytes("water_u, [1][1][1][1]\n"));
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var download = new Drasavo.Hycom.HycomDownload(root) { BaseAddress = server.BaseAddress };

            string file = download.GetCDF_U("Channel", -10, 10, 60, 40);

            Assert.True(File.Exists(file));
            Assert.Equal("/thredds/dodsC/FMRC_ESPC-D-V02_u3z/FMRC_ESPC-D-V02_u3z_best.ncd.ascii?water_u%5B0:2:32%5D%5B0:1:0%5D"
                + "%5B3000:25:3500%5D%5B0:25:4499%5D", server.LastRequest);
        }

        [Fact]
        public void OpenDapDataSet_GetReadings_GivesThePressureGrid_WithItsFillValueInExponentNotation()
        {
            // pressure first, then a wind grid; the server writes missing data as 9.999E20
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The dump lists each variable with its dimension sizes, then index-prefixed rows,
            // then the time, lat and lon arrays. The expected fill value goes through float,
            // (double)9.999E20f, so the reading is kept at float precision.
            File.WriteAllText(file, $"{OpenDapDataSet.csPMSL}, [1][1][2]\n[0][0], 101000, 9.999E20\n"
                + $"{OpenDapDataSet.csWindU}, [1][1][2]\n[0][0], 5, 6\ntime, [1]\n739000\nlat, [1]\n50\nlon, [2]\n0, 1\n");
            var dataSet = new OpenDapDataSet();
            dataSet.LoadFromAsciiFile(file);

            // Cast throws on any reading that is not a PressureReading, so the test also requires
            // that the wind U grid gives no readings here. Sorting makes the check independent of
            // reading order.
            var values = dataSet.GetReadings().Cast<PressureReading>().Select(r => r.Value).OrderBy(v => v);

            Assert.Equal(new[] { 101000d, (double)9.999E20f }, values);
        }

        [Fact]
        public void OpenDapQuery_GetFile_GivesNoPath_WhenTheDownloadFails_AndKeepsTheEarlierFile()
        {
            // A free port is found and released with nothing listening on it, so the download's
            // connection fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string earlier = Path.Combine(root, "Weather", $"Current_{OpenDapDataSet.csPMSL}.ascii");
            Directory.CreateDirectory(Path.GetDirectoryName(earlier));
            File.WriteAllText(earlier, "yesterday");
            var query = new OpenDapQuery(root) { BaseAddress = $"http://127.0.0.1:{port}" };

            // A failed download must give an empty string and leave the earlier file at its cached
            // path in place.
            Assert.Equal(string.Empty, query.GetFile(OpenDapDataSet.csPMSL, 0, 360, 90, -90));
            Assert.True(File.Exists(earlier));
        }

        [Fact]
        public void OpenDapManager_Process_LoadsTheAnalysisFromTheServerItIsGiven_Before06UtcFromTheCachedFiles()
        {
            // a 2 x 2 grid from 50N 0E: pressure rising eastwards, wind 10 m/s from the north
            string[] names = { OpenDapDataSet.csPMSL, OpenDapDataSet.csWindU, OpenDapDataSet.csWindV };
            byte[] Analysis(string name)
            {
                string row = name == OpenDapDataSet.csPMSL ? "100000, 101000" : name == OpenDapDataSet.csWindU ? "0, 0" : "-10, -10";
                return Encoding.ASCII.GetBytes($"{name}, [1][2][2]\n[0][0], {row}\n[0][1], {row}\ntime, [1]\n739000\nlat, [2]\n50, 51\nlon, [2]\n0, 1\n");
            }
            // The body is chosen by the variable name that follows "?" and comes before "[" in the
            // query. First throws on a request for any other name.
            using var server = new FilterServer(url => Analysis(names.First(n => url.Contains("?" + n + "["))));
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "Weather"));
            // before 06 UTC the manager reads the files of an earlier run, at the paths it names them by, instead of downloading
            bool cached = DateTime.UtcNow.Hour <= 5;
            foreach (string name in names)
                File.WriteAllBytes(String.Format("{0}\\Weather\\Current_{1}.ascii", root, name), Analysis(name));
            var manager = new OpenDapManager(root) { BaseAddress = server.BaseAddress };

            manager.Process();

            // When the cached files are used, no request reaches the server and LastRequest stays
            // null.
            Assert.Equal(cached, server.LastRequest == null);
            Assert.NotEmpty(manager.Contours);
            // Wind of 10 m/s is 10 × 3600 / 1852 ≈ 19.438 kn, and all four points of the 2 x 2
            // grid must carry it.
            Assert.Equal(4, manager.WindReadings.Count(w => Math.Round(w.Speed, 3) == 19.438));
        }
    }
}
