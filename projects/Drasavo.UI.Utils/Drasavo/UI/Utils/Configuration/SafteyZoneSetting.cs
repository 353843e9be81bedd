/*
 * Defines a callback type that takes one feature and returns a true or false answer for it.
 */
using Drasavo.UI.Utils.SQLite;
using Drasavo.Data.Utils;

namespace Drasavo.UI.Utils.Configuration
{
    public delegate bool OnDisplayHazardIndication(Data.IHO.IFeature iFeature);
}
