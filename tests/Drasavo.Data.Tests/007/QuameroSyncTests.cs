using System.Linq;
using Drasavo.Data.ENC.WebApiModel;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.IEC61162;
using Quamero.SkiaUI.Reporting;
using Xunit;

namespace Drasavo.Data.Tests.Part007
{
    public class QuameroSyncTests
    {
        // QuameroSync sends a file as a BIM BinaryImageMessage typed by its SyncType and carrying the
        // path relative to the data root; the receiving station rebuilds it with BinaryMessageBuilder
        // and reads the type (DataType) and path (StatusInfo) in ProcessCompleteMessage. The sender is
        // not this station (an InstrumentPanel of another test makes this station EC0001).
        [Fact]
        public void SyncMessageIsEncodedIntoDatagramsAndDecodedBack()
        {
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            var msg = new BinaryImageMessage(data, HeaderToken.BIM, SyncType.Jeix.ToString(),
                60026, "\\ENC\\GB123456.jeix", "EC0042", Constants.NoIDentifier);
            Assert.True(msg.DataGrams.Count > 1);

            var builder = new BinaryMessageBuilder();
            builder.OnSendACKMessage += d => { };
            byte[] received = null;
            string type = null, path = null;
            builder.OnProcessCompleteMessage += (id, bytes) =>
            {
                received = bytes;
                type = builder.DataType[id];
                path = builder.StatusInfo[id];
            };
            foreach (var dataGram in msg.DataGrams)
            {
                builder.ProcessMessage(dataGram.DataGramPart, true);
            }

            Assert.Equal(data, received);
            Assert.Contains(SyncType.Jeix.ToString(), type);
            // SyncFile trims the leading separator before joining the path to its root folder.
            Assert.Equal("ENC\\GB123456.jeix", path.TrimStart('\\'));
        }

        // StatusReporter.LogSelfTestReport stores the self-test items as a SelfTestReport XML row.
        [Fact]
        public void SelfTestReportHoldsTheSelfTestItems()
        {
            var report = new SelfTestReport() { Items = new ReportHelper().GetSelfTestItems() };

            var read = new SelfTestReport();
            read.ReadFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(report.AsString())));

            Assert.Contains(read.Items, i => i.Device == "Instrument Panel" && (i.Result == "Passed" || i.Result == "Failed"));
        }
    }
}
