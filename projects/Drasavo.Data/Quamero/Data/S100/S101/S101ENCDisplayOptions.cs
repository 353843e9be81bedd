using System.Collections.Generic;
using Quamero.Data.S101.Portrayal_Catalogue;

namespace Quamero.Data.S100.S101
{
    /// <summary>
    /// The S-101 display settings: palette, display mode, and which display planes, viewing group
    /// layers and viewing groups are shown. The latest instance is TheENCDisplayOptions, the one
    /// drawing instructions consult.
    /// </summary>
    public class S101ENCDisplayOptions
    {
        public static S101ENCDisplayOptions TheENCDisplayOptions;

        private DisplayOptionSelected colourPallete;

        public S101ENCDisplayOptions()
        {
            TheENCDisplayOptions = this;
        }

        /// <summary>
        /// Raised when another palette is chosen, so cached colours are rebuilt.
        /// </summary>
        public event OnRefresh PalletChanged;

        public S101PortrayalCatalogue S101PortrayalCatalogue { get; set; }

        public DisplayOptionSelected ColourPallete
        {
            get { return colourPallete; }
            set
            {
                bool changed = colourPallete != null && value != null && colourPallete.Id != value.Id;
                colourPallete = value;
                if (changed)
                {
                    PalletChanged?.Invoke();
                }
            }
        }

        public DisplayOptionSelected DisplayMode { get; set; }

        public Dictionary<string, DisplayOptionEnabled> DisplayPlanesEnabledDictionary { get; } = new Dictionary<string, DisplayOptionEnabled>();
        public Dictionary<string, DisplayOptionEnabled> ViewingGroupLayersEnabledDictionary { get; } = new Dictionary<string, DisplayOptionEnabled>();
        public Dictionary<string, DisplayOptionEnabled> ViewingGroupsEnabledDictionary { get; } = new Dictionary<string, DisplayOptionEnabled>();

        /// <summary>
        /// Selects the display mode (by the mode's name) and shows exactly the viewing group layers
        /// it names, with their viewing groups.
        /// </summary>
        public void DisplayModeChanged(DisplayOptionSelected displayMode)
        {
            DisplayMode = displayMode;
            if (S101PortrayalCatalogue == null || displayMode == null)
            {
                return;
            }
            List<string> layerIds = S101PortrayalCatalogue.GetLayerIdsForDisplayMode(displayMode.Id);
            foreach (DisplayOptionEnabled layer in ViewingGroupLayersEnabledDictionary.Values)
            {
                EnableLayer(layer, layerIds.Contains(layer.Id));
            }
        }

        /// <summary>
        /// Switches a viewing group layer and every viewing group in it.
        /// </summary>
        public void EnableLayer(DisplayOptionEnabled layer, bool enabled)
        {
            layer.IsEnabled = enabled;
            if (S101PortrayalCatalogue == null)
            {
                return;
            }
            foreach (string id in S101PortrayalCatalogue.GetViewingGroupIdsFor(layer.Id))
            {
                DisplayOptionEnabled group;
                if (ViewingGroupsEnabledDictionary.TryGetValue(id, out group))
                {
                    EnableViewingGroup(group, enabled);
                }
            }
        }

        public void EnableViewingGroup(DisplayOptionEnabled viewingGroup, bool enabled)
        {
            viewingGroup.IsEnabled = enabled;
        }
    }
}
