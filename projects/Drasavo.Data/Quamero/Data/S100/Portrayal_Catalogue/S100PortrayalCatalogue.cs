/*
 * Reads a portrayal catalogue index file and builds one item per listed entry, keyed by its id, in
 * five dictionaries. LoadFromFile parses the index first, creating each item with the catalogue's
 * folder and filling its id, file name and name from its element. It then calls LoadFromFile on
 * the colour profiles, line styles, area fills and rules so each reads its own file; symbols are
 * only registered. Initialise clears the dictionaries before reloading, because LoadFromFile only
 * adds or overwrites entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Drasavo.Data.General;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// The portrayal catalogue of an S-100 product (S-102, S-104, S-111 ...), read from
    /// &lt;folder&gt;/portrayal_catalogue.xml: the colour profiles, symbols, line styles, area fills
    /// and rules it lists, each loaded from its own file in the same folder. A missing catalogue
    /// leaves every collection empty.
    /// </summary>
    public class S100PortrayalCatalogue : S100AbstractCatalogueReader
    {
        private const string CatalogueFileName = "portrayal_catalogue.xml";

        /// <summary>
        /// Reads nothing: installationPath stays null until LoadFromFile is given a file, so
        /// Initialise only clears.
        /// </summary>
        public S100PortrayalCatalogue() : base(null) { }

        public S100PortrayalCatalogue(string installationPath) : base(installationPath)
        {
            Initialise();
        }

        public string ProductID { get; private set; }
        public string Version { get; private set; }

        public Dictionary<string, ColourProfile> ColourProfiles { get; } = new Dictionary<string, ColourProfile>();
        public Dictionary<string, Symbol> Symbols { get; } = new Dictionary<string, Symbol>();
        public Dictionary<string, LineStyle> LineStyles { get; } = new Dictionary<string, LineStyle>();
        public Dictionary<string, AreaFill> AreaFills { get; } = new Dictionary<string, AreaFill>();
        public Dictionary<string, Rule> Rules { get; } = new Dictionary<string, Rule>();

        /// <summary>
        /// Clears the collections and reads the catalogue of the installation folder again.
        /// </summary>
        public void Initialise()
        {
            // LoadFromFile never removes entries, so without these clears a reload would keep
            // items the new catalogue no longer lists.
            ColourProfiles.Clear();
            Symbols.Clear();
            LineStyles.Clear();
            AreaFills.Clear();
            Rules.Clear();
            if (installationPath != null)
            {
                LoadFromFile(Path.Combine(installationPath, CatalogueFileName));
            }
        }

        /// <summary>
        /// Reads the catalogue file given; its folder becomes the folder the item files are
        /// resolved against. One bad item is reported and skipped.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            // A missing file changes nothing, not even the folder, so earlier contents and
            // installationPath stay as they were.
            if (!File.Exists(fileName))
            {
                return;
            }
            // Every item created below, and any later Initialise, resolves its files against this
            // folder.
            installationPath = Path.GetDirectoryName(Path.GetFullPath(fileName));
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities the file refers to are not fetched.
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlElement root = doc.DocumentElement;
                ProductID = root.GetAttribute("productId");
                Version = root.GetAttribute("version");

                // Indexer assignment means a repeated id keeps the last element's item instead of
                // throwing.
                foreach (XmlElement item in Items(doc, "colorProfiles"))
                {
                    ColourProfiles[item.GetAttribute("id")] = Fill(new ColourProfile(installationPath), item);
                }
                foreach (XmlElement item in Items(doc, "symbols"))
                {
                    Symbols[item.GetAttribute("id")] = Fill(new Symbol(installationPath), item);
                }
                foreach (XmlElement item in Items(doc, "lineStyles"))
                {
                    LineStyles[item.GetAttribute("id")] = Fill(new LineStyle(installationPath), item);
                }
                foreach (XmlElement item in Items(doc, "areaFills"))
                {
                    AreaFills[item.GetAttribute("id")] = Fill(new AreaFill(installationPath), item);
                }
                foreach (XmlElement item in Items(doc, "rules"))
                {
                    Rule rule = Fill(new Rule(installationPath), item);
                    // Null when the element has no ruleType child.
                    rule.RuleType = item.SelectSingleNode("ruleType")?.InnerText;
                    Rules[rule.ID] = rule;
                }
            }
            catch (Exception e)
            {
                // An exception ends parsing; items added before it stay and are still loaded
                // below.
                new ExceptionHandler(e);
            }

            // Item files are read only after the whole index is parsed; Symbols get no call here,
            // so their Svg stays null until Symbol.LoadFromFile runs.
            foreach (var item in ColourProfiles.Values)
            {
                item.LoadFromFile();
            }
            foreach (var item in LineStyles.Values)
            {
                item.LoadFromFile();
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

        // --- helpers
        private static IEnumerable<XmlElement> Items(XmlDocument doc, string listName)
        {
            // Takes every element with this tag name anywhere in the document, so two lists of one
            // kind merge; the iteration is lazy and runs inside the caller's try.
            foreach (XmlNode list in doc.GetElementsByTagName(listName))
            {
                foreach (XmlNode node in list.ChildNodes)
                {
                    if (node is XmlElement element)
                    {
                        yield return element;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same instance with its concrete type, so callers store it straight into a
        /// typed dictionary.
        /// </summary>
        private static T Fill<T>(T item, XmlElement element) where T : S100PortrayalItem
        {
            item.ID = element.GetAttribute("id");
            // FileName and Name are null when their child element is missing.
            item.FileName = element.SelectSingleNode("fileName")?.InnerText;
            item.Name = element.SelectSingleNode("description/name")?.InnerText;
            return item;
        }
    }
}
