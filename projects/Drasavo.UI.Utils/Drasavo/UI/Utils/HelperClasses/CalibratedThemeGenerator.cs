/*
 * Builds WPF XAML resource dictionaries of S52 colour brushes from colour calibration tables read
 * out of a device. CreateDeviceGeneratedThemes gets the raw table text from the Interface.
 * CreateCalibratedResources parses it into named day, dusk or night colour tables plus one
 * brightness value per table. WriteTableToResource then writes one "<name>Theme.xaml" per table,
 * mapping its 63 rows in order onto colourCalibrationOrder's keys and appending the fixed extra
 * brushes for the matching light mode. Parse, count and write failures return false, and unless
 * exactly 3 or 5 tables are written, the output directory is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.SCOM;
using System.Text.RegularExpressions;

namespace Drasavo.UI.Utils.HelperClasses
{
    /// <summary>
    /// Class CalibratedThemeGenerator.
    /// </summary>
    public class CalibratedThemeGenerator
    {
        /// <summary>
        /// Enum CalibrationState
        /// </summary>
        enum CalibrationState
        {
            /// <summary>
            /// The search
            /// </summary>
            Search = 0,
            /// <summary>
            /// The gather colour
            /// </summary>
            GatherColour = 1,
            /// <summary>
            /// The gather brightness
            /// </summary>
            GatherBrightness = 2
        }
        /// <summary>
        /// Created by the constructor and deleted when generation fails; the theme files themselves
        /// are written to a CalibratedThemes folder under AppConfig.Current.RootDataFolder.
        /// </summary>
        private string outputDir;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibratedThemeGenerator"/> class.
        /// </summary>
        /// <param name="outputDir">The output dir.</param>
        public CalibratedThemeGenerator( string outputDir )
        {
            this.outputDir = outputDir;

            if ( !Directory.Exists( outputDir ) )
            {
                Directory.CreateDirectory( outputDir );
            }
        }

        /// <summary>
        /// A bit hacky - text addition of resource entries for things not part of S52
        /// </summary>
        private static Dictionary<string, string> drasavoDayAdditions = new Dictionary<string, string>
        {
                    { "AIOBL", "#ff0b0ac8" },
                    { "JGHIGHLIGHTED", "#ff00ffff" },
                    { "JGSELECTED", "#ffff0000" },
        };
        /// <summary>
        /// A bit hacky - text addition of resource entries for things not part of S52
        /// </summary>
        private static Dictionary<string, string> drasavoDuskAdditions = new Dictionary<string, string>
        {
                    { "AIOBL", "#ff0b0ac8" },
                    { "JGHIGHLIGHTED", "#ff00cccc" },
                    { "JGSELECTED", "#ffcc0000" },
        };
        /// <summary>
        /// A bit hacky - text addition of resource entries for things not part of S52
        /// </summary>
        private static Dictionary<string, string> drasavoNightAdditions = new Dictionary<string, string>
                {
                    { "AIOBL", "#ff0b0ac8" },
                    { "JGHIGHLIGHTED", "#ff00aaaa" },
                    { "JGSELECTED", "#ffaa0000" },
        };

        /// <summary>
        /// ity gets complex for never cerificated devices. in that case we have set the order
        /// in order that each previous row must not directly refer to any previous row    
        ///  we can then resolve a run time dependency order!
        /// </summary>
        private static string[] colourCalibrationOrder = { "NODTA",
                                                        "CURSR", "CHBLK", "CHGRD", "CHGRF", "CHRED", "CHGRN", "CHYLW", "CHMGD", "CHMGF", "CHBRN", "CHWHT", "SCLBR",
                                                        "CHCOR", "LITRD", "LITGN", "LITYW", "ISDNG", "DNGHL", "TRFCD", "TRFCF",
                                                        "LANDA", "LANDF", "CSTLN",
                                                        "SNDG1", "SNDG2", "DEPSC", "DEPCN", "DEPDW", "DEPMD", "DEPMS", "DEPVS", "DEPIT",
                                                        "RADHI", "RADLO",
                                                        "ARPAT", "NINFO", "RESBL", "ADINF", "RESGR",
                                                        "SHIPS", "PSTRK", "SYTRK",
                                                        "PLRTE", "APLRT", "UINFD", "UINFF", "UIBCK", "UIAFD", "UINFR", "UINFG", "UINFO", "UINFB", "UINFM", "UIBDR", "UIAFF",
                                                        "OUTLW", "OUTLL",
                                                        "RES01", "RES02", "RES03", // issue resources
                                                        "BKAJ1", "BKAJ2" // issue backgrounds
                                                    };

        #region code generation
        /// <summary>
        /// eg <sys:Int32 x:Key = "S52.theme.backlight" > 2 </sys:Int32>
        /// </summary>
        private const string colourResourcesHead =
@"<ResourceDictionary xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
        xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
        xmlns:sys=""clr-namespace:System;assembly=mscorlib"">

<sys:Int32 x:Key=""S52.theme.backlight"">{0}</sys:Int32>

";

        /// <summary>
        /// Closes the dictionary opened by colourResourcesHead and is written after all the
        /// brushes.
        /// </summary>
        private const string colourResourcesTail =
@"</ResourceDictionary>
";

        /// <summary>
        /// Creates the device generated themes.
        /// </summary>
        /// <param name="scom">The scom.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool CreateDeviceGeneratedThemes( Interface scom )
        {
            // Stays true when the device returns no tables, so a null or empty extraction counts
            // as success without writing anything.
            bool ret = true;

            try
            {
                string colourTables = scom.ExtractColourTables();

                if ( !string.IsNullOrEmpty( colourTables ) )
                {
                    ret = CreateCalibratedResources( colourTables );
                }
            }
            catch ( Exception exc ) 
            { 
                // Any exception from the device read or from parsing and writing, such as a
                // missing brightness entry, is given to a new ExceptionHandler, and the method
                // reports false.
                ExceptionHandler exceptionHandler = new ExceptionHandler( exc );
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Creates the calibrated resources.
        /// </summary>
        /// <param name="colourTables">The colour tables.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        private bool CreateCalibratedResources( string colourTables )
        {
            // Splits on '\n' only; each line is trimmed below, so '\r\n' endings parse the same
            // way.
            string[] fileLines = colourTables.Split('\n' );
            // Parsing is a three-state machine. Search looks for a "[name]" header, GatherColour
            // collects rows until a blank line, and GatherBrightness takes "name;value" lines.
            CalibrationState state = CalibrationState.Search;
            // Matches a whole trimmed line such as "[DAY BRIGHT]" and captures the text between
            // the brackets; letters, digits, underscores, spaces and hyphens are allowed.
            Regex sectionNameMatcher = new Regex("^\\[([\\w -]+)\\]$");

            // tableNames and colourTable are filled together, so index i of one belongs to index i
            // of the other.
            List<string> tableNames = new List<string>();
            Dictionary<string, int> brightnessSettings = new Dictionary<string, int>();
            List<List<string>> colourTable = new List<List<string>>();

            string currentTableName = "";
            List<string> currentColourTable = new List<string>();

            for (int linesIndex=0; linesIndex< fileLines.Length; linesIndex++)
            {
                string line = fileLines[linesIndex].Trim();

                switch ( state )
                {
                    case CalibrationState.Search:
                        {
                            // Headers of other sections, and all lines until the next recognised
                            // header, are skipped.
                            Match matchSectionName = sectionNameMatcher.Match(line);
                            if (matchSectionName.Success)
                            {
                                string tableName = matchSectionName.Groups[1].Value;
                                var tableNameUpper = tableName.ToUpperInvariant();
                                // The match is case-insensitive, but currentTableName keeps its
                                // original casing, and that name must later match a brightness key
                                // exactly.
                                if (tableNameUpper.Contains("DAY") || tableNameUpper.Contains("NIGHT") ||
                                    tableNameUpper.Contains("DUSK"))
                                {
                                    currentTableName = tableName;
                                    currentColourTable=new List<string>();
                                    state=CalibrationState.GatherColour;
                                }
                                else if (tableNameUpper=="BRT")
                                {
                                    // Only a header equal to BRT, in any case, starts brightness
                                    // parsing. Nothing leaves this state, so every following line
                                    // is read as a brightness entry.
                                    state=CalibrationState.GatherBrightness;
                                }
                            }
                        }
                        break;
                    case CalibrationState.GatherColour :
                        if ( string.IsNullOrWhiteSpace(line))
                        {
                            // A table is recorded only when a blank line ends it; rows still being
                            // gathered when the text ends are dropped.
                            tableNames.Add(currentTableName);
                            colourTable.Add(currentColourTable);
                            state = CalibrationState.Search;
                        }
                        else
                        {
                            currentColourTable.Add(line);
                        }
                        break;
                    case CalibrationState.GatherBrightness:
                        if( line.Trim().Length>0)
                        {
                            var brtSettingSplit = line.Split(';');
                            // A line such as "DAY BRIGHT;3" sets brightness 3 for table "DAY
                            // BRIGHT". Lines without exactly one ';', or with a non-numeric value,
                            // are ignored, and a repeated name keeps its last value.
                            if ( brtSettingSplit.Length == 2 )
                            {
                                int val = 0;
                                if (int.TryParse(brtSettingSplit[1], out val))
                                {
                                    brightnessSettings[brtSettingSplit[0]] = val;
                                }
                            }
                        }
                        break;
                }
            }


           
            #region Write resource files
            // Each colour table needs one brightness entry; for example, three tables with only
            // two BRT lines fail here. The last two counts always agree, because they are added
            // together.
            if ( brightnessSettings.Count!=colourTable.Count || colourTable.Count!=tableNames.Count)
            {
                Directory.Delete(outputDir);
                return false;
            }

            int writtenCount = 0;
            for( var i=0; i<tableNames.Count; i++)
            {
                currentTableName = tableNames[i];
                currentColourTable = colourTable[i];
                // If this name is missing from the brightness entries, the lookup throws
                // KeyNotFoundException, which reaches CreateDeviceGeneratedThemes and yields
                // false.
                int brightness = brightnessSettings[currentTableName];

                // A table that fails to write does not stop the others; only the count matters
                // afterwards.
                if ( WriteTableToResource( currentTableName, currentColourTable, brightness) )
                {
                    writtenCount++;
                }
            }

            // Success needs exactly 3 or 5 written tables. For example, four good tables plus one
            // with 62 rows give 4, and the whole output directory is removed.
            switch ( writtenCount )
            {                
                case 3 :
                case 5 :
                    return true;                   
                default:
                    Directory.Delete(outputDir, true);
                    return false;
            }
            #endregion
        }

        /// <summary>
        /// Writes the table to resource.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="table">The table.</param>
        /// <param name="brightness">The brightness.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        private bool WriteTableToResource( string tableName, List<string> table, int brightness )
        {
            // A table needs exactly 63 rows, one per entry of colourCalibrationOrder; any other
            // size writes nothing and returns false.
            if ( table.Count == 63 )
            {
                string path = Path.Combine( AppConfig.Current.RootDataFolder, "CalibratedThemes" );

                Dictionary<string, string> additionalDrasavoResources;
                // Names containing DAY get the day additions, otherwise names containing DUSK get
                // the dusk additions; everything else, including night tables, gets the night
                // additions.
                if ( tableName.ToUpperInvariant().Contains( "DAY" ) )
                {
                    additionalDrasavoResources = drasavoDayAdditions;
                }
                else
                    if ( tableName.ToUpperInvariant().Contains( "DUSK" ) )
                    {
                        additionalDrasavoResources = drasavoDuskAdditions;
                    }
                    else
                    {
                        additionalDrasavoResources = drasavoNightAdditions;
                    }

                try
                {
                    // For table "DAY BRIGHT" the file is "DAY BRIGHTTheme.xaml"; File.Create
                    // overwrites any existing file of that name.
                    string filePath = Path.Combine( path, tableName + "Theme.xaml" );
                    // Set to false by the first malformed row. The file is still closed and then
                    // deleted below, so no partial theme is left behind.
                    bool rowsValid = true;
                    using ( FileStream fs = File.Create( filePath ) )
                    {
                        using ( StreamWriter stream = new StreamWriter( fs ) )
                        {
                            // The brightness value fills the {0} slot of the header as the
                            // S52.theme.backlight integer.
                            stream.Write( string.Format( colourResourcesHead, brightness ) );
                            for ( int i = 0; i < 63; i++ )
                            {
                                // Row i of the table takes the key at position i of
                                // colourCalibrationOrder, so the device rows must come in that
                                // order.
                                string colourRow = colourCalibrationOrder[i];
                                string[] colourLookups = table[i].Split( ';' );
                                if ( colourLookups.Length != 3 )
                                {
                                    rowsValid = false;
                                    break;
                                }

                                // Builds an opaque ARGB string: the row "10;20;255" becomes
                                // "#ff0a14ff", with each value formatted as two lowercase hex
                                // digits.
                                string colour = "#ff";
                                for ( int j = 0; j < 3; j++ )
                                {
                                    int val = 0;
                                    if ( !int.TryParse( colourLookups[j], out val ) )
                                    {
                                        rowsValid = false;
                                        break;
                                    }
                                    colour += string.Format( "{0:x2}", val );
                                }
                                if ( !rowsValid )
                                {
                                    break;
                                }
                                stream.Write( string.Format( "<SolidColorBrush x:Key=\"S52.brush.{0}\" Color=\"{1}\"/>\r\n", colourRow, colour ) );
                            }

                            // add additional drasavo colour mappings

                            foreach ( KeyValuePair<string, string> additidionalRes in additionalDrasavoResources )
                            {
                                // The fixed extra brushes are written after the 63 device rows,
                                // under the same "S52.brush." key prefix.
                                stream.Write( string.Format( "<SolidColorBrush x:Key=\"S52.brush.{0}\" Color=\"{1}\"/>\r\n", additidionalRes.Key, additidionalRes.Value ) );
                            }

                            stream.Write( colourResourcesTail );
                        }
                    }
                    if ( !rowsValid )
                    {
                        // Runs after the using blocks have closed the stream, so the file can be
                        // deleted.
                        File.Delete( filePath );
                        return false;
                    }
                }
                catch
                {
                    // Any I/O error, such as a missing CalibratedThemes folder, counts as a failed
                    // table.
                    return false;
                }
                return true;
            }

            return false;
        }
        #endregion code generation

    }
}
