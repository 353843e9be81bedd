using System.Collections.Generic;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A colour profile of the portrayal catalogue: its colours and its palettes (Day, Dusk,
    /// Night ...), read from ColorProfiles/&lt;FileName&gt; by LoadFromFile.
    /// </summary>
    public class ColourProfile : S100PortrayalItem
    {
        public ColourProfile(string xmlPath) : base(xmlPath) { }

        public Dictionary<string, Colour> Colours { get; private set; } = new Dictionary<string, Colour>();

        public Dictionary<string, Palette> Pallets { get; private set; } = new Dictionary<string, Palette>();

        public void LoadFromFile()
        {
            S100ColourProfileReader reader = new S100ColourProfileReader(xmlPath, FileName);
            Colours = reader.Colours;
            Pallets = reader.Pallets;
        }
    }
}
