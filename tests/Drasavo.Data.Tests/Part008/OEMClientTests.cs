// Runs OEMClient against the OEM Web API server in stubs/QuameroWebApi, on 127.0.0.1.
using Drasavo.OEM.DataModel;
using Drasavo.Web.Client;
using Quamero.WebApi.Stubs;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part008
{
    public class OEMClientTests
    {
        [Fact]
        public async Task SendOrder_ReachesTheServer_AndTheOrderArrives()
        {
            using (var server = new QuameroWebApiServer())
            {
                // As the start sets them from the settings (empty by default) and the basket hands
                // them on: null made Authorise throw, so no order was ever sent.
                OEMClient.DefaultUserName = "";
                OEMClient.DefaultPassword = "";
                var client = new OEMClient(server.BaseAddress, OEMClient.DefaultUserName, OEMClient.DefaultPassword, server.DataFolder);
                var order = new Order();
                order.SystemID = "SYS-1";
                order.Add("GB800001", "Dover Strait", "AVCS", 1);

                var response = await client.SendOrder(order);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var arrived = new Order();
                arrived.SetJSON(server.Orders[order.GUID]);
                Assert.Equal(order.GUID, arrived.GUID);
                Assert.Equal("SYS-1", arrived.SystemID);
                Assert.Equal(1, arrived.Items.Count);
            }
        }

        [Fact]
        public void Authorise_RefusedBySignIn_LeavesNoToken_AndFallsBackToBasic()
        {
            using (var server = new QuameroWebApiServer())
            {
                var client = new OEMClient(server.BaseAddress, "master", "secret", server.DataFolder);

                client.Authorise();

                Assert.Equal(new[] { "master" }, server.RefusedSignIns.ToArray());
                Assert.Null(client.BearerToken);
                Assert.True(client.UseBasicAuthentication);
                Assert.Equal("Basic", client.HttpClient.DefaultRequestHeaders.Authorization.Scheme);
            }
        }

        // A file the server does not hold: its 404 comes back to the caller and the copy already
        // in the working folder stays as it was.
        [Fact]
        public async Task GetFile_NotOnTheServer_ReturnsTheError_AndKeepsTheLocalFile()
        {
            using (var server = new QuameroWebApiServer())
            {
                string workingFolder = System.IO.Directory.CreateTempSubdirectory().FullName;
                string local = System.IO.Path.Combine(workingFolder, "charts", "a.dat");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(local));
                System.IO.File.WriteAllText(local, "chart data");
                var client = new OEMClient(server.BaseAddress, "", "", workingFolder);

                var response = await client.GetFile("/charts/a.dat");

                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                Assert.Equal("chart data", System.IO.File.ReadAllText(local));
            }
        }
    }
}
