using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Drasavo.Data.General;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A portrayal rule: a Lua script (or XSLT) kept in Rules/&lt;FileName&gt;; RuleType names its
    /// role, "TopLevelTemplate" for the script the portrayal starts from.
    /// </summary>
    public class Rule : S100PortrayalItem, IRule
    {
        static readonly Regex requireExpression = new Regex(@"require\s*\(?\s*['""]([^'""]+)['""]");

        public Rule(string xmlPath) : base(xmlPath) { }

        public string RuleType { get; set; }

        public string FilePath { get { return Path.Combine(xmlPath, "Rules", FileName); } }

        public string Script { get; private set; }

        /// <summary>
        /// A missing or unreadable file leaves Script null.
        /// </summary>
        public void LoadFromFile()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    Script = File.ReadAllText(FilePath);
                }
            }
            catch (System.Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// The module names the script requires, in the order they appear.
        /// </summary>
        public List<string> GetRequires()
        {
            List<string> requires = new List<string>();
            if (Script != null)
            {
                foreach (Match match in requireExpression.Matches(Script))
                {
                    requires.Add(match.Groups[1].Value);
                }
            }
            return requires;
        }
    }
}
