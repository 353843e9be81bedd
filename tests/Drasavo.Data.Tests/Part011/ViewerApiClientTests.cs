using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using Drasavo.ADPSDK.ADSD.Client;
using Drasavo.ADPSDK.ADSD.Common;
using Drasavo.ADPSDK.ADSD.Common.Models;
using Xunit;

namespace Drasavo.Data.Tests.Part011
{
    /// <summary>
    /// The viewer pipe has one fixed name, so this runs apart from the other tests.
    /// </summary>
    [CollectionDefinition("Viewer pipe", DisableParallelization = true)]
    public class ViewerPipeCollection
    {
    }

    [Collection("Viewer pipe")]
    public class ViewerApiClientTests
    {
        [Fact]
        public async Task AsksTheViewerOverItsPipeAndReportsFailures()
        {
            var client = new ViewerApiClient();

            // No viewer listening: the client reports it through ViewerApiException.
            Assert.Throws<ViewerApiException>(() => client.GetActivationState());
            // Blank credentials are refused before the viewer is asked.
            Assert.Throws<ViewerApiException>(() => client.GetActivationRequest("user", " "));

            // A viewer stand-in on the pipe: reads one action packet and answers it.
            string[] request = null;
            using (var server = new NamedPipeServerStream(Constants.PipeName, PipeDirection.InOut, 1))
            {
                Task serve = Task.Run(() =>
                {
                    server.WaitForConnection();
                    var reader = new BinaryReader(server, Encoding.UTF8, true);
                    string action = reader.ReadString();
                    int count = reader.ReadInt32();
                    request = new string[count + 1];
                    request[0] = action;
                    for (int i = 1; i <= count; i++)
                    {
                        request[i] = reader.ReadString();
                    }
                    var writer = new BinaryWriter(server, Encoding.UTF8, true);
                    writer.Write("{\"Success\":false,\"ErrorMessage\":\"no such cell\"}");
                    writer.Flush();
                });
                await Task.Delay(200);

                var failure = Assert.Throws<ViewerApiException>(() => client.IngestFile("/data/GB123456.000"));
                await serve.WaitAsync(TimeSpan.FromSeconds(5));

                Assert.Equal(new[] { "IngestFile", "/data/GB123456.000" }, request);
                Assert.Equal("no such cell", failure.Message);
            }
        }
    }
}
