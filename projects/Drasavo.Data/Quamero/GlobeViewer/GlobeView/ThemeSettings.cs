/*
 * Holds a named theme made of eight-digit hex colour strings and two pen widths, with XmlElement
 * names for XmlSerializer. The constructor applies the default theme, and InitialiseNight
 * overwrites every property with the night values.
 */
using System.Xml.Serialization;

namespace Quamero.GlobeViewer.GlobeView
{
    public class ThemeSettings : IThemeSettings
    {
        /// <summary>
        /// Calls a virtual method, so an override in a derived class runs before that derived
        /// class's constructor body.
        /// </summary>
        public ThemeSettings() {

            this.InitialiseDefaults();
        }

        /// <summary>
        /// Written to Name by the two Initialise methods to tell the themes apart.
        /// </summary>
        public const string csDefault = "default";
        public const string csNight = "night";

        /// <summary>
        /// Sets every property of this class, so calling it after InitialiseNight fully restores
        /// the defaults.
        /// </summary>
        public virtual void InitialiseDefaults() {

            this.Name = ThemeSettings.csDefault;
			this.LandColour = "#FFD6A952";
			this.SeaColour = "#FF93CBED";
			this.IceColour = "#FFFFFFFF";
			this.MapPenColour = "#FF000000";
			this.BorderColour = "#FF000000";
			this.TextColour = "#FF000000";
			this.RouteColour = "#FF000000";
			this.AlternativeRouteColour = "#FF000000";
			this.HighlightedColour = "#FF000000";
			this.DefaultBrushColour = "#FF000000";
            this.MapPenWidth = 1.0f;
            this.BorderPenWidth = 1.0f;
        }

        /// <summary>
        /// Differs from the defaults only in Name, LandColour, SeaColour and IceColour; ice takes
        /// the land colour, and every other value matches InitialiseDefaults.
        /// </summary>
        public virtual void InitialiseNight() {

            this.Name = ThemeSettings.csNight;
			this.LandColour = "#ff201813";
			this.SeaColour = "#FF000000";
			this.IceColour = "#ff201813";
			this.MapPenColour = "#FF000000";
			this.BorderColour = "#FF000000";
			this.TextColour = "#FF000000";
			this.RouteColour = "#FF000000";
			this.AlternativeRouteColour = "#FF000000";
			this.HighlightedColour = "#FF000000";
			this.DefaultBrushColour = "#FF000000";
            this.MapPenWidth = 1.0f;
            this.BorderPenWidth = 1.0f;
        }

        public string Name {
            get;
            set;
        }

        /// <summary>
        /// Each XmlElement name equals its property name; Name and the pen widths have no attribute
        /// and serialise under their property names.
        /// </summary>
        [XmlElement(ElementName = "LandColour")]
        public string LandColour {
            get;
            set;
        }

        [XmlElement(ElementName = "SeaColour")]
        public string SeaColour {
            get;
            set;
        }

        [XmlElement(ElementName = "IceColour")]
        public string IceColour {
            get;
            set;
        }

        [XmlElement(ElementName = "TextColour")]
        public string TextColour {
            get;
            set;
        }

        [XmlElement(ElementName = "RouteColour")]
        public string RouteColour {
            get;
            set;
        }

        [XmlElement(ElementName = "AlternativeRouteColour")]
        public string AlternativeRouteColour {
            get;
            set;
        }

        [XmlElement(ElementName = "HighlightedColour")]
        public string HighlightedColour {
            get;
            set;
        }

        public float MapPenWidth {
            get;
            set;
        }

        [XmlElement(ElementName = "MapPenColour")]
        public string MapPenColour {
            get;
            set;
        }

        public float BorderPenWidth {
            get;
            set;
        }

        [XmlElement(ElementName = "BorderColour")]
        public string BorderColour {
            get;
            set;
        }

        [XmlElement(ElementName = "DefaultBrushColour")]
        public string DefaultBrushColour {
            get;
            set;
        }
    }
}
