/*
 * Holds one water level and current sample at a location and time, as numbers with matching text
 * labels that callers set. Only TrendLabel is computed, mapping the numeric Trend code to an arrow
 * or word.
 */
using System;

namespace Drasavo.UI.Components.PropertiesPanel
{

    public class WaterLevelAtLocationTimeModel
    {
        public string Date { get; set; }

        public string Time { get; set; }

        public string Timestamp { get; set; }

        public DateTime DateTime { get; set; }

        public float Depth { get; set; }

        public float Height { get; set; }

        public float Trend { get; set; }

        public float CurrentSpeed { get; set; }

        public float CurrentDirection { get; set; }

        public int TimestampIndex { get; set; }

        public string DepthLabel { get; set; }

        public string HeightLabel 
        {
            get;
            set; 
        }

        /// <summary>
        /// This property has no setter, so it is recomputed from Trend on every read.
        /// </summary>
        public string TrendLabel 
        { 
            get 
            {
                // Trend is compared exactly against 1, 2 and 3. For example, 2 gives the up arrow,
                // while 0 or 1.5 give an empty string.
                if (Trend == 1)
                    return "↓";
                else if (Trend == 2)
                    return "↑";
                else if (Trend == 3)
                    return "STEADY";
                else
                    return "";
            } 
        }

        public string CurrentSpeedLabel
        {
            get;
            set;
        }

        public string CurrentDirectionLabel 
        {
            get;
            set; 
        }
    }
}
