using System.Linq;
using Drasavo.Data.IHO;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class IHOModelLinkerTests
    {
        // --- A link to a spatial record the cell does not hold is skipped; the feature's next link is still made
        [Fact]
        public void LinkAfterAMissingSpatialIsStillMade()
        {
            var model = new IHOENCDataModel();
            var node = new IsolatedNode(3UL);
            model.AddSpatial(node);
            var feature = new Geo(10UL);
            feature.SpatialLinks.Add(new SpatialLink { spatialID = 2UL });
            feature.SpatialLinks.Add(new SpatialLink { spatialID = 3UL });
            model.AddFeature(feature);

            new IHOModelLinker(model, 2);

            Assert.Same(node, feature.IsLocatedBy.Single().spatial);
        }
    }
}
