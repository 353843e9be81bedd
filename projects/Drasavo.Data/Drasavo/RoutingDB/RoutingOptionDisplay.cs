/*
 * Pairs a routing option identifier with a readable description and an open flag for display
 * lists. Each instance fills its own fixed table of codes and names in the constructor, and
 * Description looks up the current Identifier in that table.
 */
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public class RoutingOptionDisplay
    {
        /// <summary>
        /// Uses the default comparer, so keys match only with exact case: "KielCanal" must keep its
        /// mixed case.
        /// </summary>
        private Dictionary<string, string> optionsLookup = new Dictionary<string, string>();
        public RoutingOptionDisplay()
        {
            optionsLookup["BABEM"] = "Bab elMaddeb";
            optionsLookup["CAPEHORN"] = "Cape Horn";
            optionsLookup["CAPGH"] = "Cape of good hope ";
            optionsLookup["KORSOR"] = "Korsor (Great Belt)";
            optionsLookup["MAGEL"] = "Magellan Strait";
            optionsLookup["PANAC"] = "Panama Canal";
            optionsLookup["GIBRS"] = "Strait of Gibralter";
            optionsLookup["MALAS"] = "Strait of Malacca";
            optionsLookup["HORMS"] = "Strait of Hormuz";
            optionsLookup["SUEZC"] = "Suez Canal";
            optionsLookup["SOUND"] = "The Sound (Helsingor)";
            optionsLookup["TURKS"] = "Turkish Straits";
            optionsLookup["KielCanal"] = "Kiel Canal";
        }
        public string Identifier { get; set; }
        public string Description
        {
            get
            {
                // The null check comes first because ContainsKey throws on a null key. For
                // example, "SUEZC" returns "Suez Canal", while "suezc" or null returns "No
                // Description".
                if (Identifier == null || !optionsLookup.ContainsKey(Identifier))
                {
                    return "No Description";
                }

                return optionsLookup[Identifier];
            }
        }

        public bool IsOpen { get; set; }
    }
}
