namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    /// <summary>
    /// Payload of the DrawRouteCorridorUnderlay action: waypoints as [lat, lon] pairs, the width by
    /// UnderlayWidth name, and optional colours and opacity (null leaves the viewer's default).
    /// </summary>
    public class DrawRouteCorridorUnderlayRequest
    {
        public double[][] Waypoints { get; set; }

        public string Width { get; set; }

        public string? DayColour { get; set; }

        public string? DuskColour { get; set; }

        public string? NightColour { get; set; }

        public double? Opacity { get; set; }
    }
}
