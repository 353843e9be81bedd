/*
 * Holds one weather reading for a place and time; every value except DateTime is kept as a
 * preformatted string for display.
 */
using System;

namespace Drasavo.UI.Components.PropertiesPanel
{
	public class WeatherAtLocationTimeModel
	{
		public string Temperature { get; set; }
		public string Rain { get; set; }

		public string Date { get; set; }
		public string Time { get; set; }

		public string WindSpeed { get; set; }

		public string WindDirection { get; set; }

		public string Pressure { get; set; }

		public string SwellHeight { get; set; }

		public string SwellDirection { get; set; }

		public string Timestamp { get; set; }

		/// <summary>
		/// The only member that is not a string.
		/// </summary>
		public DateTime DateTime { get; set; }
	}
}
