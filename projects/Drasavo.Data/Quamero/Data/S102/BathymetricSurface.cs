/*
 * Pairs a bathymetry file path with the BathymetryCoverage built for it and the feature
 * descriptions in Group_Fs, deriving the cell name from the path on every read.
 */
using Quamero.Data.IHO.Model;
using System.IO;
using System.Xml.Serialization;
using static System.Net.Mime.MediaTypeNames;

namespace Quamero.Data.S102
{
    /// <summary>
    /// Encapsulates all Bathymetry data for display in CarisView and the like.
    /// </summary>
    public class BathymetricSurface : ICellDataModel
    {
        public BathymetricSurface(string filePath)
        {
            FilePath = filePath;
            // The coverage receives the same path, so its cell name matches CellName.
            BathymetryCoverage = new BathymetryCoverage(filePath);
        }

        public string CellName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(FilePath);
            }
        }

        public BathymetryCoverage BathymetryCoverage { set; get; }

        public string FilePath { private set; get; }

        public string ImagePath { set; get; }

        public Group_F[] Group_Fs { set; get; }

        public void Clear()
        {
            // The new coverage is built before FilePath is cleared, so it still takes the old
            // file's name. Afterwards CellName returns an empty string, while ImagePath keeps its
            // value.
            BathymetryCoverage = new BathymetryCoverage(FilePath);
            FilePath = string.Empty;
            Group_Fs = null;
        }
    }

    /// <summary>
    /// Every field, including fillValue and the lower and upper bounds, is held as text; nothing
    /// here parses them.
    /// </summary>
    public class Group_F
    {
        public string code { set; get; }

        public string name { set; get; }

        public string uomname { set; get; }

        public string fillValue { set; get; }

        public string dataType { set; get; }

        public string lower { set; get; }
        public string upper { set; get; }

        public string closure { set; get; }
    }
}
