/*
 * Extends Feature with a readable and writable GeoObjectLabel, and passes both kinds of
 * identifying input, identification records or one numeric identifier, straight to the base
 * constructors.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.IHO
{
    public class Geo : Feature
    {
        private GeoObjectLabel geoObjectLabel;

        public Geo(IObjectIdentification objectID, IFeatureRecordId recordID) : base(objectID, recordID)
        {

        }

        public Geo(ulong identifier) : base(identifier)
        {

        }

        public GeoObjectLabel GeoObjectLabel { get => geoObjectLabel; set => geoObjectLabel = value; }
    }
}
