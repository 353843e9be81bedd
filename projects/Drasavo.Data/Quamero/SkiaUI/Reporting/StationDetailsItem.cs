/*
 * Flattens four kinds of station or light details into one name, location and description row for
 * reports; every constructor copies the same three values the same way, so a change to the row's
 * layout has to be made in all four.
 */
using Drasavo.ADPSDK;

namespace Quamero.SkiaUI.Reporting
{
    public class StationDetailsItem
    {
        public StationDetailsItem(TideStationDetails details)
        {
            this.Name = details.Name;
            // Location is left null when the details carry no position, so report code showing
            // this row has to cope with an empty cell.
            if (details.Postion != null)
            {
                // Latitude and longitude are joined by the platform's newline, so the cell shows
                // them stacked on two lines.
                this.Location = string.Format("{0}{1}{2}", details.Postion.LatitudeAsString, System.Environment.NewLine, details.Postion.LongitudeAsString);
            }
            this.Description = details.Details;
        }

        public StationDetailsItem(ADRS2StationDetails details)
        {
            this.Name = details.Name;
            if (details.Postion != null)
            {
                this.Location = string.Format("{0}{1}{2}", details.Postion.LatitudeAsString,System.Environment.NewLine, details.Postion.LongitudeAsString);
            }
            this.Description = details.Details;
        }

        public StationDetailsItem(ADRS6StationDetails details)
        {
            this.Name = details.Name;
            if (details.Postion != null)
            {
                this.Location = string.Format("{0}{1}{2}", details.Postion.LatitudeAsString, System.Environment.NewLine, details.Postion.LongitudeAsString);
            }
            this.Description = details.Details;
        }

        public StationDetailsItem(LightDetails details)
        {
            this.Name = details.Name;
            if (details.Postion != null)
            {
                this.Location = string.Format("{0}{1}{2}", details.Postion.LatitudeAsString, System.Environment.NewLine, details.Postion.LongitudeAsString);
            }
            this.Description = details.Details;
        }

        public string Name { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
    }
}
