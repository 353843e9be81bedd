/*
 * Turns one feature's list of colon-separated portrayal instruction strings into command objects,
 * grouped under the visibility settings that apply to them. DrawingInstructionVisibility holds one
 * group's viewing group, display plane, priority and scale limits, and decides visibility from the
 * global ENC display options. The S101FeatureDrawingInstructions constructor prepends a
 * viewing-group entry and runs Parse, which reads the strings in order. Visibility commands fill
 * fields of the current group, and open a new group when that field is already set. Every other
 * recognised command is appended to the current group's list, while alert and hover entries are
 * stored on the object itself. At the end, Parse copies a viewing group and priority back onto the
 * feature.
 */
using Drasavo.Data.IHO;
using Quamero.Data.S100;
using Quamero.Data.S100.S101;
using Quamero.Data.S100.S101.Portrayal_Catalogue;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.Data.S101
{
    /// <summary>
    /// One visibility group. It is used as a key in
    /// S101FeatureDrawingInstructions.DrawingInstructions, and the commands that follow it while it
    /// is current are stored under it. It overrides neither Equals nor GetHashCode, so keys compare
    /// by reference: two groups with identical field values are still separate dictionary entries.
    /// </summary>
    public class DrawingInstructionVisibility
    {
        /// <summary>
        /// These defaults act as "not yet set" markers for Parse: an empty string, priority 0 and
        /// -1 for both scale limits. When Parse meets a visibility command whose field no longer
        /// holds its default, it starts a new group instead of overwriting that field.
        /// </summary>
        public DrawingInstructionVisibility()
        {
            ViewingGroup = "";
            DisplayPlane = "";
            DisplayPriority = 0;
            ScaMax = -1;
            ScaMin = -1;
        }

        /// <summary>
        /// Filled from the Parameters text of a DisplayPlane command. It stays empty until such a
        /// command reaches this group.
        /// </summary>
        public string DisplayPlane { get; set; }

        public string ViewingGroup { get; set; }

        public int DisplayPriority { get; set; }

        /// <summary>
        /// The -1 default is the marker Parse tests for. A ScaleMinimum value that does not parse
        /// as an int leaves it at -1.
        /// </summary>
        public int ScaMin { get; set; }

        public int ScaMax { get; set; }

        /// <summary>
        /// Decides visibility from the viewing group alone. Display plane, priority and the scale
        /// limits are not consulted here.
        /// </summary>
        public bool IsVisible()
        {
            // Looks up the global ENC display options by this group's ViewingGroup string. A group
            // created by a DrawingPriority, DisplayPlane or scale command starts with an empty
            // ViewingGroup, so the lookup uses the empty string as its key.
            if(S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupsEnabledDictionary.TryGetValue(ViewingGroup, out DisplayOptionEnabled displayOptionEnabled))
            {
                return displayOptionEnabled.IsEnabled;
            }
            else
            {
                // A viewing group that is missing from the options dictionary counts as visible,
                // so unknown groups are drawn.
                return true;
            }
        }
    }

    /// <summary>
    /// Holds the parsed portrayal output for one S101Feature: command lists keyed by visibility
    /// group, plus the alert, hover text and null-instruction flag found among the strings.
    /// Everything is built during construction; the only later state change shown is the public
    /// Processed flag.
    /// </summary>
    public class S101FeatureDrawingInstructions
    {
        /// <summary>
        /// The group that new commands are appended to. Parse reads it and
        /// CreateDrawingInstructionVisibilitGroup replaces it. It starts as null and, after the
        /// first group is created, is only ever moved to a newer group, never back to an older one.
        /// </summary>
        private DrawingInstructionVisibility currentDrawingInstructionVisibility;

        /// <summary>
        /// Instruction keys that are handled apart from the grouped commands. Their values are
        /// stored in properties rather than in any group's list.
        /// </summary>
        const string csAlertReference = "AlertReference";
        const string csHover = "Hover";

        /// <summary>
        /// With a null list, DrawingInstructions stays null and Parse is not run, so callers must
        /// check for null before using the dictionary. Any other list, including an empty one, gets
        /// a dictionary and is parsed.
        /// </summary>
        public S101FeatureDrawingInstructions(List<String> instructions, S101Feature s101Feature)
        {
            this.S101Feature = s101Feature;
            if (instructions != null)
            {
                DrawingInstructions = new Dictionary<DrawingInstructionVisibility, List<DrawingInstruction>>();
                // The caller's list is changed in place: it gains this entry at index 0.
                // Processing it first lets a group be opened before the caller's first
                // instruction, so an instruction list that starts with drawing commands still has
                // a group to hold them.
                instructions.Insert(0, "ViewingGroup:0");
                Parse(instructions);
            }
            // Reset here on every construction. Code outside this class sets it later.
            Processed = false;
        }

        /// <summary>
        /// The feature being portrayed. It is passed to every command constructor, and Parse writes
        /// HasPointInstruction, ViewingGroup and DisplayPriority back onto it.
        /// </summary>
        public S101Feature S101Feature { get; set; }

        /// <summary>
        /// Each group's list keeps the commands in the order their strings appeared, from the
        /// group's creation until the next group is opened.
        /// </summary>
        public Dictionary<DrawingInstructionVisibility, List<DrawingInstruction>> DrawingInstructions { get; set; }

        /// <summary>
        /// Set in Parse's final else branch, which takes every string that is not a visibility
        /// command, splits into other than two parts, and is not ClearOverride or ClearGeometry.
        /// Each such string overwrites the flag, so it ends up true only if the last such string is
        /// exactly "NullInstruction".
        /// </summary>
        public bool IsNull { get; private set; }

        /// <summary>
        /// Holds the text after the colon of an AlertReference entry. It keeps the last one seen
        /// and stays null if none appears.
        /// </summary>
        public string AlertReference { get; private set; }

        /// <summary>
        /// Resolved from AlertReference through the portrayal catalogue's alert dictionary. It
        /// stays unchanged, null at first, when the key is not found.
        /// </summary>
        public S101AlertCatalogue.Alert Alert { get; private set; }

        /// <summary>
        /// Holds the text after the colon of the last Hover entry, or null if there is none.
        /// </summary>
        public string Hover { get; private set; }

        public bool Processed { get; set; }

        /// <summary>
        /// Creates a group with default fields, registers it with an empty command list and makes
        /// it current. Every later command lands in this group until another one is created. Parse
        /// ignores the return value and works through the field instead.
        /// </summary>
        DrawingInstructionVisibility CreateDrawingInstructionVisibilitGroup()
        {
            currentDrawingInstructionVisibility = new DrawingInstructionVisibility();
            DrawingInstructions.Add(currentDrawingInstructionVisibility, new List<DrawingInstruction>());
            return currentDrawingInstructionVisibility;
        }

        /// <summary>
        /// Processes the strings in a single pass. The current group carries state from one string
        /// to the next, so the order of the strings decides which group each command joins.
        /// </summary>
        void Parse(List<string> instructions)
        {
            if (instructions != null)
            {
                foreach (string instruction in instructions)
                {
                    // Splits on every colon. The part count matters further down: only strings
                    // with exactly two parts, plus bare ClearOverride and ClearGeometry, reach the
                    // command dispatch.
                    string[] splitInstruction = instruction.Split(":".ToCharArray());
                    Boolean ok = false;

                    // The five visibility keys are compared before the part count is checked, so
                    // these commands are accepted whatever number of colons they contain.
                    if (splitInstruction[0] == "ViewingGroup")
                    {
                        VisibilityCommand visibilityCommand = new VisibilityCommand(instruction, S101Feature);
                        // A new group opens only when this really is a viewing-group command and
                        // the current group already has a viewing group. Worked trace: the
                        // inserted "ViewingGroup:0" finds no current group, opens group one and
                        // sets its ViewingGroup. A caller's own later ViewingGroup entry then
                        // finds that value and opens group two.
                        if (visibilityCommand.CommandType == VisibilityCommandType.ViewingGroup)
                        {
                            if (currentDrawingInstructionVisibility == null || currentDrawingInstructionVisibility.ViewingGroup != string.Empty)
                            {
                                CreateDrawingInstructionVisibilitGroup();
                            }
                        }
                        var parms = visibilityCommand.ParametersList;
                        // This assignment runs even when no new group was opened. In that case it
                        // replaces the current group's viewing group in place rather than starting
                        // a group.
                        currentDrawingInstructionVisibility.ViewingGroup = parms[0];
                        ok = true;
                    }
                    else if (splitInstruction[0] == "DrawingPriority")
                    {
                        VisibilityCommand visibilityCommand = new VisibilityCommand(instruction, S101Feature);
                        // Worked trace: after group one exists with priority 0,
                        // "DrawingPriority:8" (if its Parameters parse as 8) sets 8 on that same
                        // group, and a later "DrawingPriority:9" finds 8 and opens group two. A
                        // priority of 0 leaves the marker in place, so the next DrawingPriority
                        // overwrites it instead of opening a group.
                        if (currentDrawingInstructionVisibility == null || currentDrawingInstructionVisibility.DisplayPriority != 0)
                        {
                            CreateDrawingInstructionVisibilitGroup();
                        }
                        // When the text does not parse, the group may already have been created,
                        // but its priority stays 0.
                        if (int.TryParse(visibilityCommand.Parameters, out int i))
                        {
                            currentDrawingInstructionVisibility.DisplayPriority = i;
                        }
                        ok = true;
                    }
                    else if (splitInstruction[0] == "DisplayPlane")
                    {
                        VisibilityCommand visibilityCommand = new VisibilityCommand(instruction, S101Feature);
                        // An empty Parameters value leaves the plane empty, so the next
                        // DisplayPlane command reuses this group instead of starting a new one.
                        if (currentDrawingInstructionVisibility == null || currentDrawingInstructionVisibility.DisplayPlane != string.Empty)
                        {
                            CreateDrawingInstructionVisibilitGroup();
                        }
                        // The group opened here has default fields, including an empty
                        // ViewingGroup. Values from the previous group are not carried over.
                        currentDrawingInstructionVisibility.DisplayPlane = visibilityCommand.Parameters;
                        ok = true;
                    }
                    else if (splitInstruction[0] == "ScaleMinimum")
                    {
                        VisibilityCommand visibilityCommand = new VisibilityCommand(instruction, S101Feature);
                        // A ScaleMinimum of -1 is indistinguishable from "unset", so it would not
                        // force a new group on the next ScaleMinimum.
                        if (currentDrawingInstructionVisibility == null || currentDrawingInstructionVisibility.ScaMin != -1)
                        {
                            CreateDrawingInstructionVisibilitGroup();
                        }
                        if (int.TryParse(visibilityCommand.Parameters, out int i))
                        {
                            currentDrawingInstructionVisibility.ScaMin = i;
                        }
                        ok = true;
                    }
                    else if (splitInstruction[0] == "ScaleMaximum")
                    {
                        VisibilityCommand visibilityCommand = new VisibilityCommand(instruction, S101Feature);
                        // Follows the same marker rule as ScaleMinimum, using ScaMax's -1 default.
                        if (currentDrawingInstructionVisibility == null || currentDrawingInstructionVisibility.ScaMax != -1)
                        {
                            CreateDrawingInstructionVisibilitGroup();
                        }
                        if (int.TryParse(visibilityCommand.Parameters, out int i))
                        {
                            currentDrawingInstructionVisibility.ScaMax = i;
                        }
                        ok = true;
                    }
                    else if (splitInstruction.Length == 2 || splitInstruction[0] == "ClearOverride" || splitInstruction[0] == "ClearGeometry")
                    {
                        // Every branch in this block appends to the current group. With no current
                        // group the whole block is skipped and the string is not stored in any
                        // group, though the alert and hover checks further down still run. Each
                        // match ends with continue, and a two-part key that matches nothing here
                        // or below is dropped without error.
                        if (currentDrawingInstructionVisibility != null)
                        {
                            ///
                            /// Drawing
                            ///
                            if (splitInstruction[0] == "AreaFillReference")
                            {
                                // Most drawing keys share DrawingCommand. The key is not passed
                                // separately, so the command object works from the full
                                // instruction string.
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "LineInstruction")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "PointInstruction")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                // Besides storing the command, marks the feature as having a point
                                // instruction. The flag is only ever set to true here and never
                                // cleared in this class.
                                S101Feature.HasPointInstruction =  true;
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "TextInstruction")
                            {
                                // The only command given the current visibility group, so a text
                                // instruction has access to the group it was parsed under.
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextDrawingInstruction(instruction, S101Feature, currentDrawingInstructionVisibility));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "ColorFill")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "LineInstructionUnsuppressed")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "PixmapFill")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "SymbolFill")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "HatchFill")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "CoverageFill")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new DrawingCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        ///
                        /// Transformation
                        ///
                        if (currentDrawingInstructionVisibility != null)
                        {
                            // Transformation keys become TransFormationCommand entries. They sit
                            // in the same ordered list as the drawing commands, so their position
                            // relative to the drawing commands is preserved.
                            if (splitInstruction[0] == "LocalOffset")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TransFormationCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "LinePlacement")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TransFormationCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "AreaPlacement")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TransFormationCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "AreaCRS")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TransFormationCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "Rotation")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TransFormationCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "ScaleFactor")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TransFormationCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        ///
                        /// LineStyle
                        /// 
                        if (currentDrawingInstructionVisibility != null)
                        {
                            // Line style keys become LineStyleCommand entries in the current
                            // group's list.
                            if (splitInstruction[0] == "LineStyle")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new LineStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "Dash")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new LineStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "LineSymbol")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new LineStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        ///
                        /// Text Style
                        /// 
                        if (currentDrawingInstructionVisibility != null)
                        {
                            // Text style keys become TextStyleCommand entries. They are stored in
                            // sequence with the TextInstruction commands of the same group.
                            if (splitInstruction[0] == "FontColor")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontBackgroundColor")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontSize")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontProportion")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontWeight")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontSlant")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontSerifs")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontUnderline")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontStrikethrough")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontUpperline")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "FontReference")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "TextAlignHorizontal")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "TextAlignVertical")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "TextVerticalOffset")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new TextStyleCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        /// 
                        /// 
                        /// Color and Colour Override
                        /// 
                        if (currentDrawingInstructionVisibility != null)
                        {
                            // Colour override keys become ColorOverrideCommand entries.
                            // ClearOverride can arrive without a colon, since the block above also
                            // admits it with a single part.
                            if (splitInstruction[0] == "OverrideColor")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new ColorOverrideCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "OverrideAll")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new ColorOverrideCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "ClearOverride")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new ColorOverrideCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        /// 
                        /// Augmented Geometry:  Augmented Points, Rays and Paths
                        ///
                        if (currentDrawingInstructionVisibility != null)
                        {
                            // Geometry keys become GeometryCommand entries. ClearGeometry, like
                            // ClearOverride, is admitted even when it has no colon.
                            if (splitInstruction[0] == "SpatialReference")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "AugmentedPoint")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "AugmentedRay")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "AugmentedPath")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "Polyline")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "Arc3Points")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "ArcByRadius")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "Annulus")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "ClearGeometry")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new GeometryCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        /// 
                        /// 
                        /// Coverage
                        ///
                        if (currentDrawingInstructionVisibility != null)
                        {
                            // Coverage keys become CoverageCommand entries in the current group's
                            // list.
                            if (splitInstruction[0] == "NumericAnnotation")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new CoverageCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "SymbolAnnotation")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new CoverageCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "CoverageColor")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new CoverageCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                            if (splitInstruction[0] == "LookupEntry")
                            {
                                DrawingInstructions[currentDrawingInstructionVisibility].Add(new CoverageCommand(instruction, S101Feature));
                                ok = true; continue;
                            }
                        }
                        ///
                        /// Alert
                        /// 
                        if (splitInstruction[0] == csAlertReference)
                        {
                            // Indexing [1] is safe here: apart from ClearOverride and
                            // ClearGeometry, only two-part strings reach this block. Unlike the
                            // grouped commands, this check does not need a current group.
                            AlertReference = splitInstruction[1];
                            // Looks up the alert in the portrayal catalogue held by the global
                            // database manager. A missing key leaves Alert as it was, while
                            // AlertReference still keeps the unresolved text.
                            if (S100_DatabaseManager.TheDataBase.S101CatalogueManager.S101PortrayalCatalogue.S101AlertCatalogue.Alerts.TryGetValue(AlertReference, out S101AlertCatalogue.Alert alert))
                            {
                                Alert = alert;
                            }
                            ok = true; continue;
                        }
                        ///
                        /// Hover
                        /// 
                        if (splitInstruction[0] == csHover)
                        {
                            // Relies on the same two-part guarantee as AlertReference, so the
                            // value after the colon is always present.
                            Hover = splitInstruction[1];
                            ok = true; continue;
                        }
                    }
                    else
                    {
                        ///
                        /// Misc
                        /// This is here for the case where the input string contains just the text "NullInstruction"
                        IsNull = string.Equals(splitInstruction[0], "NullInstruction");
                        ok = true;
                    }
                }
                // DrawingInstructions is never null here, because Parse is only called after the
                // constructor allocates it. With no groups at all, neither branch below runs and
                // the feature keeps its existing values.
                var q = DrawingInstructions.Keys;
                if (q.Count == 1)
                    {
                    // With a single group, which is the case when no later visibility command
                    // opened another, the feature takes that group's viewing group and priority.
                    S101Feature.ViewingGroup = q.ElementAt(0).ViewingGroup;
                    S101Feature.DisplayPriority = q.ElementAt(0).DisplayPriority;
                    }
                if (q.Count > 1)
                {
                    // With two or more groups, the feature takes its viewing group and priority
                    // from the second key in enumeration order, not the first, and ignores any
                    // group after it.
                    S101Feature.ViewingGroup = q.ElementAt(1).ViewingGroup;
                    S101Feature.DisplayPriority = q.ElementAt(1).DisplayPriority;
                }
                    
            }
            }
        }
    
}
