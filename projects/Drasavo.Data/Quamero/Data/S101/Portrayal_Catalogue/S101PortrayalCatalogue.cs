/*
 * Loads an S-101 portrayal catalogue from the PortrayalCatalogue folder under the installation
 * path into id-keyed dictionaries. It then adds symbols, area fills and line styles from a custom
 * catalogue, and links display modes to viewing group layers and layers to viewing groups.
 * Initialise fixes the order: clear the dictionaries, parse the XML, select the Day palette and
 * Other Information mode, add custom entries, then link. The constructor runs Initialise once.
 * Parsing registers each parsed display plane, viewing group and layer as disabled in the shared
 * display-options dictionaries. Context values, the display mode and enabled flags can be written
 * to a Settings XML document and read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Quamero.Data.S100;
using Quamero.Data.S100.Portrayal_Catalogue;

namespace Quamero.Data.S101.Portrayal_Catalogue
{
    /// <summary>
    /// The installationPath field used by LoadFromFile and LoadCustom comes from the base reader,
    /// which receives it through the constructor.
    /// </summary>
    public class S101PortrayalCatalogue : S100AbstractCatalogueReader
    {
        private Dictionary<string, Symbol> symbols = new Dictionary<string, Symbol>();
        private Dictionary<string, LineStyle> lineStyles = new Dictionary<string, LineStyle>();
        private Dictionary<string, AreaFill> areaFills = new Dictionary<string, AreaFill>();
        private Dictionary<string, Rule> rules = new Dictionary<string, Rule>();
        private Dictionary<string, Quamero.Data.S100.Portrayal_Catalogue.Svg> svgs = new Dictionary<string, Quamero.Data.S100.Portrayal_Catalogue.Svg>();
        /// <summary>
        /// Context parameters keyed by id; DefaultValue holds the current value, since
        /// UpdateContextParameter and ApplySavedUserConfig overwrite it and GetCurrentConfig saves
        /// it.
        /// </summary>
        private Dictionary<string, Parameter> context = new Dictionary<string, Parameter>();
        private Dictionary<string, DisplayPlanes> displayPlanes = new Dictionary<string, DisplayPlanes>();
        private Dictionary<string, ColourProfile> colourProfiles = new Dictionary<string, ColourProfile>();
        private Dictionary<string, DisplayMode> displayModes = new Dictionary<string, DisplayMode>();
        private Dictionary<string, ViewingGroupLayer> viewingGroupLayers = new Dictionary<string, ViewingGroupLayer>();
        private Dictionary<string, ViewingGroup> viewingGroups = new Dictionary<string, ViewingGroup>();

        private S100.S101.Portrayal_Catalogue.S101AlertCatalogue s101AlertCatalogue;
        /// <summary>
        /// Cached result of IndependentViewingGroupLayers; null means not yet computed, and
        /// Initialise resets it to null so a reload recomputes it.
        /// </summary>
        private List<ViewingGroupLayer> independentViewingGroupLayers;




        private S100.S101.S101ENCDisplayOptions s101ENCDisplayOptions;
        public Func<List<string>, object> OnGetLuaArray;
        public S101PortrayalCatalogue(string installationPath) : base(installationPath)
        {
            // The options object must exist before Initialise runs, because Initialise writes the
            // catalogue back-reference, palette and display mode through the S101ENCDisplayOptions
            // property.
            s101ENCDisplayOptions = new S100.S101.S101ENCDisplayOptions();
            Initialise();
        }

        public string ProductID { get; private set; }

        public string Version { get; private set; }

        public void Initialise()
        {
            // Clearing first lets Initialise reload from scratch; without it, Dictionary.Add in
            // LoadFromFile would throw on every id already present from an earlier load.
            Context.Clear();
            AreaFills.Clear();
            LineStyles.Clear();
            DisplayPlanes.Clear();
            DisplayModes.Clear();
            ColourProfiles.Clear();
            Rules.Clear();
            Symbols.Clear();
            ViewingGroups.Clear();
            ViewingGroupLayers.Clear();
            independentViewingGroupLayers = null;
            
            // If portrayal_catalogue.xml is missing, this returns with the dictionaries empty, and
            // the steps below still run.
            LoadFromFile();


            // Gives the options object a back-reference to this catalogue before the mode change
            // below is applied.
            S101ENCDisplayOptions.S101PortrayalCatalogue = this;
            S101ENCDisplayOptions.ColourPallete = new S100.S101.DisplayOptionSelected { Id = "Day" };
            S101ENCDisplayOptions.DisplayMode = new S100.S101.DisplayOptionSelected { Id = "Other Information" };
            // The mode is set first and then passed back to DisplayModeChanged, so the options
            // object applies Other Information as its starting mode.
            S101ENCDisplayOptions.DisplayModeChanged(S101ENCDisplayOptions.DisplayMode);
            // Custom entries are added after the file load and use Dictionary.Add outside any try,
            // so a custom key equal to a catalogue id throws out of Initialise and the
            // constructor, and LinkGroups is then skipped.
            LoadCustom(installationPath);
            // Linking comes last, after all layers, groups and modes exist; an id that is not
            // loaded yet is skipped silently and not linked later.
            LinkGroups();

        }

        public Quamero.Data.S100.S101.S101ENCDisplayOptions S101ENCDisplayOptions
        {
            get { return s101ENCDisplayOptions; }
            set { s101ENCDisplayOptions = value; }
        }
        public ColourProfile ColourProfile
        {
            // Returns whichever profile the dictionary enumerates first, or null when no colour
            // profile was loaded.
            get {return ColourProfiles.Values.FirstOrDefault(); }
        }
        public Dictionary<string, Parameter> Context
        {
            get { return context; }
        }

        public Dictionary<string, DisplayPlanes> DisplayPlanes
        {
            get { return displayPlanes; }
        }
        public Dictionary<string, ColourProfile> ColourProfiles
        {
            get { return colourProfiles; }
        }

        public Dictionary<string, DisplayMode> DisplayModes
        {
            get { return displayModes; }
        }

        public Dictionary<string, ViewingGroupLayer> ViewingGroupLayers
        {
            get { return viewingGroupLayers; }
        }

        public Dictionary<string, ViewingGroup> ViewingGroups
        {
            get { return viewingGroups; }
        }


        public Dictionary<string, Symbol> Symbols
        {
            get { return symbols; }
        }


        public Dictionary<string, LineStyle> LineStyles
        {
            get { return lineStyles; }
        }



        public Dictionary<string, AreaFill> AreaFills
        {
            get { return areaFills; }
        }
        public Dictionary<string, Rule> Rules
        {
            get { return rules; }
        }

        public S100.S101.Portrayal_Catalogue.S101AlertCatalogue S101AlertCatalogue
        {
            get { return s101AlertCatalogue; }
        }

        public List<ViewingGroupLayer> IndependentViewingGroupLayers
        {
            get
            {
                // Computed once on first read; a layer counts as independent when no display mode
                // listed it during parsing. Later changes to ViewingGroupLayers are not seen until
                // Initialise clears the cache.
                if (independentViewingGroupLayers == null)
                {
                    independentViewingGroupLayers = ViewingGroupLayers.Values.Where(layer => layer.IsIndependent).ToList();
                }
                return independentViewingGroupLayers;
            }
        }



        /// <summary>
        /// Builds one ContextParameter per context entry, carrying its id, a renamed type and the
        /// current DefaultValue.
        /// </summary>
        public List<ContextParameter> CreateContextParametersDefaultsFromPortrayal()
        {
            List<ContextParameter> rtn = new List<ContextParameter>();
            foreach (var xparamater in Context.Values)
            {
                try
                {
                    ContextParameter cp = new ContextParameter();
                    cp.Name = xparamater.ID;
                    // Maps catalogue type names to lower-case names by substring replacement; for
                    // example "Double" becomes "real" and "Boolean" becomes "boolean". A null Type
                    // throws, so that entry is passed to ExceptionHandler and left out of the
                    // result.
                    cp.Type = xparamater.Type.Replace("Double", "real").Replace("Integer", "integer").Replace("String", "text").Replace("Boolean", "boolean").Replace("Date", "date");
                    cp.Value = xparamater.DefaultValue;
                    rtn.Add(cp);
                }
                catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
            }
            return rtn;
        }

        /// <summary>
        /// Returns "raised " plus the alert description and a trailing space. It returns an empty
        /// string for a null or empty key or one with no matching alert.
        /// </summary>
        public string LookupAlertMsg(string key)
        {
            string rtn = string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                S100.S101.Portrayal_Catalogue.S101AlertCatalogue.Alert alert;
                // The alert is resolved through the catalogue held by the shared
                // S100_DatabaseManager instance rather than through this instance's
                // s101AlertCatalogue field.
                if (Quamero.Data.S100.S100_DatabaseManager.TheDataBase.S101CatalogueManager.S101PortrayalCatalogue.S101AlertCatalogue.Alerts.TryGetValue(key, out alert))
                {
                    rtn = "raised " + alert.Description + " ";
                }
            }
            return rtn;
        }

        private void LinkGroups()
        {
            foreach (ViewingGroupLayer viewingGroupLayer in viewingGroupLayers.Values)
            {
                // Resolves each layer's listed group ids into ViewingGroup objects; ids that name
                // no loaded group are skipped.
                foreach (string id in viewingGroupLayer.ViewingGroupIds)
                {
                    if (viewingGroups.ContainsKey(id))
                    {
                        viewingGroupLayer.ViewingGroups.Add(viewingGroups[id]);
                    }
                }
            }

            // This loop runs once, after the layer loop, so each display mode receives each
            // matching layer once. The mode lists are appended to, not replaced.
            foreach (DisplayMode dm in DisplayModes.Values)
            {
                foreach (string layerId in dm.ViewingGroupLayerIds)
                {
                    if (ViewingGroupLayers.ContainsKey(layerId))
                    {
                        dm.ViewingGroupLayers.Add(ViewingGroupLayers[layerId]);
                    }
                }
            }
        }

        /// <summary>
        /// Constructs a CustomCatalogue from the installation path and copies its symbols, area
        /// fills and line styles into this catalogue's dictionaries by key.
        /// </summary>
        private void LoadCustom(string installationPath)
        {
            var cc = new S100.S101.Portrayal_Catalogue.Symbols.CustomCatalogue(installationPath);
            foreach (string key in cc.Symbols.Keys)
            {
                Symbols.Add(key, cc.Symbols[key]);
            }
            foreach (string key in cc.AreaFills.Keys)
            {
                AreaFills.Add(key, cc.AreaFills[key]);
            }
            foreach (string key in cc.LineStyles.Keys)
            {
                LineStyles.Add(key, cc.LineStyles[key]);
            }      
        }

        private void LoadFromFile()
        {
            // installationPath\PortrayalCatalogue is also the base folder passed to each entry
            // object and to the alert catalogue, so their file names resolve relative to it.
            string xmlPath = Path.Combine(installationPath, "PortrayalCatalogue");
            string catalogPath = Path.Combine(xmlPath, "portrayal_catalogue.xml");
            if (!File.Exists(catalogPath))
            {
                return;
            }

            // A failure that escapes the inner try blocks ends all later parsing, but entries
            // already added stay and still have their files loaded below.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(catalogPath);


                try
                {
                    // LastChild is the root element only when nothing such as a trailing comment
                    // follows it. Otherwise Attributes is null, the lookup throws and is caught,
                    // and Version and ProductID keep their previous values, which are null on the
                    // first load.
                    XmlNode node = doc.LastChild;
                    Version = node.Attributes["version"].Value;
                    ProductID = node.Attributes["productId"].Value;
                }
                catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }

                try
                {
                    // If there is no alertCatalog element, Item(0) is null and the next line
                    // throws. The error is caught here, leaving s101AlertCatalogue unchanged,
                    // which means null on the first load.
                    XmlNode alertCatalogueNode = doc.GetElementsByTagName("alertCatalog").Item(0);
                    string alertCatalogueFileName = alertCatalogueNode.SelectSingleNode("fileName").InnerText;
                    s101AlertCatalogue = new S100.S101.Portrayal_Catalogue.S101AlertCatalogue(xmlPath);
                    s101AlertCatalogue.Initialise(alertCatalogueFileName);
                }
                catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }

                //load colour Profiles 
                foreach (XmlNode list in doc.GetElementsByTagName("colorProfiles"))
                {
                    // One try covers a whole list, so the first bad child stops the rest of that
                    // list while later lists still load. A non-element child such as a comment has
                    // null Attributes and throws here.
                    try
                    {
                        foreach (XmlNode item in list.ChildNodes)
                        {
                            string id = item.Attributes["id"].Value;
                            string fileName = item.SelectSingleNode("fileName").InnerText;
                            string name = item.SelectSingleNode("description/name").InnerText;

                            var symbol = new ColourProfile(xmlPath);
                            symbol.Name = name;
                            symbol.ID = id;
                            symbol.FileName = fileName;

                            // Only id, name and file name are stored now; the profile's own file
                            // is read by the LoadFromFile pass after parsing.
                            ColourProfiles.Add(symbol.ID, symbol);
                        }
                    }
                    catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
                }


                //load symbols 
                foreach (XmlNode list in doc.GetElementsByTagName("symbols"))
                {
                    try
                    {
                        foreach (XmlNode item in list.ChildNodes)
                        {
                            string id = item.Attributes["id"].Value;
                            string fileName = item.SelectSingleNode("fileName").InnerText;
                            string name = item.SelectSingleNode("description/name").InnerText;

                            var symbol = new Symbol(xmlPath);
                            symbol.Name = name;
                            symbol.ID = id;
                            symbol.FileName = fileName;

                            // Add throws on a duplicate id, which ends the symbols list at that
                            // item through the catch below.
                            Symbols.Add(symbol.ID, symbol);
                        }
                    }
                    catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
                }

                //load Line styles 
                foreach (XmlNode list in doc.GetElementsByTagName("lineStyles"))
                {
                    try
                    {
                        foreach (XmlNode item in list.ChildNodes)
                        {
                            string id = item.Attributes["id"].Value;
                            string fileName = item.SelectSingleNode("fileName").InnerText;
                            string name = item.SelectSingleNode("description/name").InnerText;

                            var lineStyle = new LineStyle(xmlPath);
                            lineStyle.Name = name;
                            lineStyle.ID = id;
                            lineStyle.FileName = fileName;

                            // A duplicate id throws and ends the rest of this line style list.
                            LineStyles.Add(lineStyle.ID, lineStyle);
                        }
                    }
                    catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
                }


                //load AreaFills 
                foreach (XmlNode list in doc.GetElementsByTagName("areaFills"))
                {
                    try
                    {
                        foreach (XmlNode item in list.ChildNodes)
                        {
                            string id = item.Attributes["id"].Value;
                            string fileName = item.SelectSingleNode("fileName").InnerText;
                            string name = item.SelectSingleNode("description/name").InnerText;

                            var areaFill = new AreaFill(xmlPath);

                            areaFill.Name = name;
                            areaFill.ID = id;
                            areaFill.FileName = fileName;

                            // A duplicate id throws and ends the rest of this area fill list.
                            AreaFills.Add(areaFill.ID, areaFill);
                        }
                    }
                    catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
                }


                //load rules 
                foreach (XmlNode list in doc.GetElementsByTagName("rules"))
                {
                    try
                    {
                        foreach (XmlNode item in list.ChildNodes)
                        {
                            string id = item.Attributes["id"].Value;
                            string fileName = item.SelectSingleNode("fileName").InnerText;
                            string name = item.SelectSingleNode("description/name").InnerText;
                            // Rules also require a ruleType child; a rule without it throws and
                            // ends the rest of the rules list.
                            string ruleType = item.SelectSingleNode("ruleType").InnerText;

                            var rule = new Rule(xmlPath);
                            rule.Name = name;
                            rule.ID = id;
                            rule.FileName = fileName;
                            rule.RuleType = ruleType;

                            Rules.Add(rule.ID, rule);
                        }
                    }
                    catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
                }
                // These loops have no per-item try, so a missing child or duplicate id here throws
                // to the outer catch and skips every later section, including context, viewing
                // groups, layers and display modes.
                foreach (var nodes in doc.GetElementsByTagName("displayPlanes"))
                {
                    foreach (XmlNode item in ((XmlNode)nodes).ChildNodes)
                    {
                        // Non-element children such as whitespace or comments have null Attributes
                        // and are skipped instead of throwing.
                        if (item.Attributes != null)
                        {
                            string id = item.Attributes["id"].Value;
                            string name = item.SelectSingleNode("description/name").InnerText;
                            string description = item.SelectSingleNode("description/description").InnerText;

                            var displayPlane = new DisplayPlanes();
                            displayPlane.ID = id;
                            displayPlane.Name = name;
                            displayPlane.Description = description;

                            DisplayPlanes.Add(displayPlane.ID, displayPlane);
                            S100.S101.DisplayOptionEnabled enabledOption = new S100.S101.DisplayOptionEnabled();
                            enabledOption.IsEnabled = false;
                            enabledOption.Id = displayPlane.ID;
                            // Each parsed plane starts disabled in the static TheENCDisplayOptions
                            // instance; the indexer overwrites any entry kept from an earlier
                            // load.
                            S100.S101.S101ENCDisplayOptions.TheENCDisplayOptions.DisplayPlanesEnabledDictionary[displayPlane.ID] = enabledOption;
                        }
                    }
                }
                foreach (var nodes in doc.GetElementsByTagName("context"))
                {
                    foreach (XmlNode item in ((XmlNode)nodes).ChildNodes)
                    {
                        // Context is the only section here with a per-item try, so one bad
                        // parameter is skipped and the following ones still load.
                        try
                        {
                            if (item.Attributes != null)
                            {
                                string id = item.Attributes["id"].Value;
                                string name = item.SelectSingleNode("description/name").InnerText;
                                string type = item.SelectSingleNode("type").InnerText;
                                // The default element's text becomes the starting value that later
                                // updates overwrite.
                                string defaultValue = item.SelectSingleNode("default").InnerText;

                                var parameter = new Parameter();
                                parameter.ID = id;
                                parameter.Name = name;
                                parameter.Type = type;
                                parameter.DefaultValue = defaultValue;

                                Context.Add(parameter.ID, parameter);
                            }
                        }
                        catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }
                    }
                }


                foreach (var nodes in doc.GetElementsByTagName("viewingGroups"))
                {
                    foreach (XmlNode item in ((XmlNode)nodes).ChildNodes)
                    {
                        if (item.Attributes != null)
                        {
                            string id = item.Attributes["id"].Value;
                            string name = item.SelectSingleNode("description/name").InnerText;
                            string description = item.SelectSingleNode("description/description").InnerText;

                            var viewingGroup = new ViewingGroup();
                            viewingGroup.ID = id;
                            viewingGroup.Name = name;
                            viewingGroup.Description = description;

                            ViewingGroups.Add(id, viewingGroup);

                            S100.S101.DisplayOptionEnabled enabledOption = new S100.S101.DisplayOptionEnabled();
                            enabledOption.IsEnabled = false;
                            enabledOption.Id = id.ToString();
                            enabledOption.Name = name;
                            // Registers the group as disabled, with its name, in the static
                            // options instance; the indexer replaces any earlier entry with the
                            // same id.
                            S100.S101.S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupsEnabledDictionary[id] = enabledOption;
                        }
                    }
                }

                foreach (var nodes in doc.GetElementsByTagName("viewingGroupLayers"))
                {
                    foreach (XmlNode item in ((XmlNode)nodes).ChildNodes)
                    {
                        if (item.Attributes != null)
                        {
                            string id = item.Attributes["id"].Value;
                            string name = item.SelectSingleNode("description/name").InnerText;
                            string description = item.SelectSingleNode("description/description").InnerText;

                            var viewingGroupLayer = new ViewingGroupLayer();
                            viewingGroupLayer.ID = id;
                            viewingGroupLayer.Name = name;
                            viewingGroupLayer.Description = description;
                            // Every layer starts as independent; the display mode section below
                            // clears the flag for each layer a mode lists.
                            viewingGroupLayer.IsIndependent = true;
                            viewingGroupLayer.ViewingGroupIds = new List<string>();
                            // Collects ids only; the ViewingGroup objects are attached later by
                            // LinkGroups, after all groups are loaded.
                            foreach (XmlNode viewingGroupIdNode in item.SelectNodes("viewingGroup"))
                            {
                                viewingGroupLayer.ViewingGroupIds.Add(viewingGroupIdNode.InnerText);
                            }

                            ViewingGroupLayers.Add(viewingGroupLayer.ID, viewingGroupLayer);

                            S100.S101.DisplayOptionEnabled enabledOption = new S100.S101.DisplayOptionEnabled();
                            enabledOption.IsEnabled = false;
                            enabledOption.Id = viewingGroupLayer.ID;
                            enabledOption.Name = viewingGroupLayer.Name;
                            S100.S101.S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupLayersEnabledDictionary[viewingGroupLayer.ID] = enabledOption;
                        }
                    }
                }
                // Display modes must be parsed after viewing group layers. If they came first,
                // ContainsKey below would fail and every layer would stay independent.
                foreach (var nodes in doc.GetElementsByTagName("displayModes"))
                {
                    foreach (XmlNode item in ((XmlNode)nodes).ChildNodes)
                    {
                        if (item.Attributes != null)
                        {
                            string id = item.Attributes["id"].Value;
                            string name = item.SelectSingleNode("description/name").InnerText;
                            string description = item.SelectSingleNode("description/description").InnerText;

                            var displayMode = new DisplayMode();
                            displayMode.ID = id;
                            displayMode.Name = name;
                            displayMode.Description = description;
                            displayMode.ViewingGroupLayerIds = new List<string>();
                            // Each listed layer id is stored even when no such layer exists, but
                            // only existing layers lose their independent flag.
                            foreach (XmlNode viewingGroupLayerIdNode in item.SelectNodes("viewingGroupLayer"))
                            {
                                string viewingGroupLayerId = viewingGroupLayerIdNode.InnerText;
                                displayMode.ViewingGroupLayerIds.Add(viewingGroupLayerId);
                                if (ViewingGroupLayers.ContainsKey(viewingGroupLayerId))
                                {
                                    ViewingGroupLayers[viewingGroupLayerId].IsIndependent = false;
                                }
                            }
                            DisplayModes.Add(displayMode.ID, displayMode);
                        }
                    }
                }

            }

            catch (Exception e) { var d = new Drasavo.Data.General.ExceptionHandler(e); }


            // After parsing, each entry loads its own definition file. This runs even when parsing
            // above failed partway, and it applies to whatever entries were added.
            foreach (var item in ColourProfiles.Values)
            {
                item.LoadFromFile();
            }
            foreach (var item in LineStyles.Values)
            {
                item.LoadFromFile();
            }
            foreach (var item in Symbols.Values)
            {
            }
            foreach (var item in AreaFills.Values)
            {
                item.LoadFromFile();
            }
            foreach (var item in Rules.Values)
            {
                item.LoadFromFile();
            }
        }

        /// <summary>
        /// Matches by display mode Name, not ID, and takes the first match. It returns a new empty
        /// list when none matches, or the mode's own id list, so caller edits change the mode.
        /// </summary>
        public List<String> GetLayerIdsForDisplayMode(string displayModeName)
        {
            var displayMode = DisplayModes.Values.Where(dm => dm.Name == displayModeName).FirstOrDefault();
            if (displayMode == null)
            {
                return new List<string>();
            }
            return displayMode.ViewingGroupLayerIds;
        }


        /// <summary>
        /// A prefix match plus a sublayer test: for layer "2", this yields "2a" and "2b". The id
        /// must be exactly one character longer than the layer id, so "21a" is not included.
        /// </summary>
        public List<String> GetSublayerIdsFor(string layerId)
        {
            // An empty layerId yields no ids, since every candidate would need length 1 and a
            // sublayer id needs at least one digit and one letter.
            return ViewingGroupLayers.Values.Where((l) => l.ID.StartsWith(layerId) && l.ID.Length == layerId.Length + 1 && IsSubLayer(l.ID)).Select((l) => l.ID).ToList();
        }

        /// <summary>
        /// Returns the layer's own ViewingGroupIds list, so caller edits change the layer, or a new
        /// empty list for an unknown id.
        /// </summary>
        public List<string> GetViewingGroupIdsFor(string layerId)
        {
            ViewingGroupLayer viewingGroupLayer = null;
            if (ViewingGroupLayers.ContainsKey(layerId))
            {
                viewingGroupLayer = ViewingGroupLayers[layerId];
            }
            if (viewingGroupLayer == null)
            {
                return new List<string>();
            }
            return viewingGroupLayer.ViewingGroupIds;
        }

        /// <summary>
        /// True for digits followed by exactly one letter: "2a" and "12b" match, while "2", "2ab"
        /// and "a2" do not.
        /// </summary>
        public static bool IsSubLayer(string layerId)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(layerId, @"^\d+[a-zA-Z]$");
        }

        /// <summary>
        /// Reads the layout written by GetCurrentConfig. Ids not known to this catalogue or the
        /// options dictionaries are ignored. A missing attribute or an enabled value other than
        /// true or false throws to the caller, because nothing here catches.
        /// </summary>
        public void ApplySavedUserConfig(XmlDocument doc)
        {
            foreach (XmlNode node in doc.GetElementsByTagName("ContextParameter"))
            {
                string id = node.Attributes["id"].Value;
                if (context.ContainsKey(id))
                {
                    // The saved value replaces DefaultValue, which serves as the current value for
                    // later saves and defaults.
                    context[id].DefaultValue = node.Attributes["value"].Value;
                }
            }

            // The // path finds the first DisplayMode element at any depth; when absent, the
            // current mode stays.
            XmlNode displayMode = doc.SelectSingleNode("//DisplayMode");
            if (displayMode != null)
            {
                S101ENCDisplayOptions.DisplayMode = new S100.S101.DisplayOptionSelected { Id = displayMode.Attributes["id"].Value };
            }

            // Layers are applied before individual viewing groups, so each saved group state is
            // set after whatever EnableLayer changes.
            foreach (XmlNode node in doc.GetElementsByTagName("ViewingGroupLayer"))
            {
                string id = node.Attributes["id"].Value;
                bool enabled = bool.Parse (node.Attributes["enabled"].Value);
                if (S101ENCDisplayOptions.ViewingGroupLayersEnabledDictionary.ContainsKey(id))
                {
                    S100.S101.DisplayOptionEnabled displayOptionEnabled = S101ENCDisplayOptions.ViewingGroupLayersEnabledDictionary[id];
                    S101ENCDisplayOptions.EnableLayer(displayOptionEnabled, enabled);
                }
            }

            foreach (XmlNode node in doc.GetElementsByTagName("ViewingGroup"))
            {
                string id = node.Attributes["id"].Value;
                bool enabled = bool.Parse (node.Attributes["enabled"].Value);
                if (S101ENCDisplayOptions.ViewingGroupsEnabledDictionary.ContainsKey(id))
                {
                    S100.S101.DisplayOptionEnabled displayOptionEnabled = S101ENCDisplayOptions.ViewingGroupsEnabledDictionary[id];
                    S101ENCDisplayOptions.EnableViewingGroup(displayOptionEnabled, enabled);
                }
            }
        }

        /// <summary>
        /// Writes a Settings root holding one ContextParameter element per context entry, one
        /// DisplayMode, then one element per layer and per viewing group in the options
        /// dictionaries.
        /// </summary>
        public XmlDocument GetCurrentConfig()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement settings = doc.CreateElement("Settings");
            doc.AppendChild(settings);
            foreach (var item in context)
            {
                XmlElement parameter = doc.CreateElement("ContextParameter");
                parameter.SetAttribute("id", item.Value.ID);
                parameter.SetAttribute("value", item.Value.DefaultValue);
                settings.AppendChild(parameter);
            }
            XmlElement displayMode = doc.CreateElement("DisplayMode");
            displayMode.SetAttribute("id", S101ENCDisplayOptions.DisplayMode.Id);
            settings.AppendChild(displayMode);
            foreach(var viewingGroupLayer in S101ENCDisplayOptions.ViewingGroupLayersEnabledDictionary)
            {
                XmlElement viewingGroupLayerElement = doc.CreateElement("ViewingGroupLayer");
                viewingGroupLayerElement.SetAttribute("id", viewingGroupLayer.Value.Id);
                // bool.ToString gives "True" or "False", which bool.Parse in ApplySavedUserConfig
                // reads back.
                viewingGroupLayerElement.SetAttribute("enabled", viewingGroupLayer.Value.IsEnabled.ToString());
                settings.AppendChild(viewingGroupLayerElement);
            }
            foreach (var viewingGroup in S101ENCDisplayOptions.ViewingGroupsEnabledDictionary)
            {
                XmlElement viewingGroupElement = doc.CreateElement("ViewingGroup");
                viewingGroupElement.SetAttribute("id", viewingGroup.Value.Id);
                viewingGroupElement.SetAttribute("enabled", viewingGroup.Value.IsEnabled.ToString());
                settings.AppendChild(viewingGroupElement);
            }
            return doc;
        }

        /// <summary>
        /// Returns true and outputs the parameter only when the key exists and the value differs.
        /// For example, setting a parameter whose value is "5" to "5" returns false with parameter
        /// null, while setting it to "6" returns true.
        /// </summary>
        public bool UpdateContextParameter(string key, string value, out Parameter parameter)
        {
            parameter = null;
            if (Context.ContainsKey(key) && Context[key].DefaultValue != value)
            {
                Context[key].DefaultValue = value;
                parameter = Context[key];
                return true;
            }
            return false;
        }
    }

    public class ContextParameter
    {
        public ContextParameter()
        {
            // Parameters built with this constructor carry the type "ContextParameter" until the
            // caller sets Type, as CreateContextParametersDefaultsFromPortrayal does.
            Type = "ContextParameter";
        }

        public ContextParameter(Parameter p)
        {
            Name = p.ID;
            // Uses the same renaming as CreateContextParametersDefaultsFromPortrayal and also
            // lower-cases "True" and "False" inside the type string.
            Type = p.Type.Replace("Double", "real").Replace("Integer", "integer").Replace("String", "text").Replace("Boolean", "boolean").Replace("Date", "date").Replace("False", "false").Replace("True", "true");
            Value = p.DefaultValue;
        }

        public string Type { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            // Formats as type, space, name, equals, value; for example real named depth with value
            // 5 gives "real depth=5".
            return Type + " " + Name + "=" + Value;
        }
    }
}
