using System.Diagnostics;
using System.IO;
using Drasavo.Data.VoyagePlan;
using Xunit;

namespace Drasavo.Data.Tests.Part003
{
    public class RTZValidatorTests
    {
        // The schema stands at a fixed Windows path; without it the check hands the failure to
        // ExceptionHandler, which logs it, and returns instead of throwing.
        [Fact]
        public void MissingSchemaIsLoggedNotThrown()
        {
            string file = Path.Combine(Path.GetTempPath(), "util-route.rtz");
            File.WriteAllText(file, "<route xmlns=\"http://www.cirm.org/RTZ/1/0\" version=\"1.0\"><routeInfo routeName=\"A\"/></route>");
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                new RTZValidator().Validate(file);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            listener.Flush();
            Assert.Contains("RTZ Schema version 1_0.xml", log.ToString());
        }
    }
}
