/*
 * Callback signature that adds report text for one S-101 feature.
 */
using Drasavo.Data.IHO;
using System.Text;

namespace Drasavo.UI.Utils.Reporting
{
    public delegate void OnProcessS101Feature(ref StringBuilder report, IFeature s101Feature);
}
