/*
 * Checks that a Canal feature holding a horizontalClearanceWidth attribute of "25.5" gives a
 * successful result from S101FeatureCodeLookups.HorizontalClearance, with the text parsed to the
 * number 25.5.
 */
using Quamero.Data.S101;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// Attribute lookups of S-101 features by feature type.
    /// </summary>
    public class S101FeatureCodeLookupsTests
    {
        [Fact]
        public void CanalGivesItsHorizontalClearance()
        {
            var canal = new S101Feature { FeatureCatalogueCode = "Canal" };
            canal.Attributes.Add(new S101Attribute(1, 0, "horizontalClearanceWidth", "25.5"));

            var result = S101FeatureCodeLookups.HorizontalClearance(canal);

            Assert.True(result.Sucess);
            Assert.Equal(25.5, result.Value);
        }
    }
}
