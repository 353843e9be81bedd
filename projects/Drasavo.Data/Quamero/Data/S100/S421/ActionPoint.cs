using Drasavo.IO.SHP;
using Quamero.Data.IHO.Model;


namespace Quamero.Data.S100.S421
{
    /// <summary>
    /// An S-421 action point. Geometry must be a GM_Point for it to be exported.
    /// </summary>
    public class ActionPoint: IGMLItem, ICellFeature
    {
        /// <summary>
        /// Gets or sets the geometry.
        /// </summary>
        /// <value>The geometry of the action point</value>
        public IGM_Object Geometry { get; set; }
        /// <summary>
        /// Gets or sets the gml id.
        /// </summary>
        /// <value>The gml id of the action point</value>
        public string GMLID { get; set; }
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID of the action point</value>
        public int ID { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name of the action point</value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the point radius in nautical miles.
        /// </summary>
        /// <value>The point radius in nautical miles.</value>
        public double PointRadius { get; set; }
        /// <summary>
        /// Gets or sets the time to act past the defined passage point.
        /// </summary>
        /// <value>The time to act past the defined passage point.</value>
        public double TimeToAct { get; set; }
        /// <summary>
        /// Gets or sets the required action.
        /// </summary>
        /// <value>The required action.</value>
        public int RequiredAction { get; set; }
        /// <summary>
        /// Gets or sets the required action description.
        /// </summary>
        /// <value>The required action description.</value>
        public string RequiredActionDescription { get; set; }
        /// <summary>
        /// Gets or sets the external reference.
        /// </summary>
        /// <value>The external reference.</value>
        public string ExternalReference { get; set; }
    }
}
