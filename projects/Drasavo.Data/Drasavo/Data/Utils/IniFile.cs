using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// An INI file: "[Section]" lines open a section, "key=value" lines fill it. Blank lines and
    /// lines starting with ';' or '#' are skipped; keys and values are trimmed.
    /// </summary>
    public class IniFile
    {
        private readonly List<string> sectionNames = new List<string>();
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        // --- reading

        public static IniFile OpenRead(Stream stream)
        {
            IniFile ini = new IniFile();
            Dictionary<string, string> current = null;
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                        continue;
                    if (line[0] == '[' && line.EndsWith("]"))
                    {
                        string name = line.Substring(1, line.Length - 2).Trim();
                        if (!ini.sections.TryGetValue(name, out current))
                        {
                            current = new Dictionary<string, string>();
                            ini.sections[name] = current;
                            ini.sectionNames.Add(name);
                        }
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (current == null || eq < 0)
                        continue;
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return ini;
        }

        // --- sections

        /// <summary>
        /// The section names in file order.
        /// </summary>
        public IEnumerable<string> Sections => sectionNames;

        /// <summary>
        /// The keys and values of a section (a copy the caller may change), or null when the file
        /// has no such section.
        /// </summary>
        public Dictionary<string, string> Section(string name)
        {
            return sections.TryGetValue(name, out var section) ? new Dictionary<string, string>(section) : null;
        }
    }
}
