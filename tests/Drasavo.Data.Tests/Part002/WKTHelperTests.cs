/*
 * Checks TryParsePoint: a NULL coordinate becomes null among four nullable values, and non-numeric
 * text fails.
 */
using Drasavo.Data.Utils;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class WKTHelperTests
    {
        [Fact]
        public void ParsesPointWithAndWithoutZ()
        {
            Assert.True("POINT (1.5 -2.25 NULL)".TryParsePoint(out var p));
            Assert.Equal(new double?[] { 1.5, -2.25, null, null }, p);
            Assert.False("POINT (abc)".TryParsePoint(out _));
        }
    }
}
