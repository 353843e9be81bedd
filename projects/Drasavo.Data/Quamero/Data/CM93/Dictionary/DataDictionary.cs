/*
 * Holds a parsed dictionary's version fields and two tables of articles, object articles and
 * attribute articles, each keyed by its ushort code. Dump writes one tab-prefixed line per
 * article, objects first, then attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.IHO;

namespace Quamero.Data.CM93.Dictionary
{
    public class DataDictionary
    {
        public int Version { get; set; }
        public int SubVersion { get; set; }
        public string Description { get; set; }

        public Dictionary<ushort, ObjectArticle> ObjectArticles = new Dictionary<ushort, ObjectArticle>();
        public Dictionary<ushort, AttributeArticle> AttributeArticles = new Dictionary<ushort, AttributeArticle>();

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to Dump are removed from builds without that
        /// symbol; with a null output the loops still run but write nothing.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void Dump(Action<string> output = null)
        {
            foreach (var articleEntry in ObjectArticles.Values)
            {
                var line = $"\t{articleEntry}";
                if (output != null)
                    output(line);
            }
            foreach (var attributeEntry in AttributeArticles.Values)
            {
                var line = $"\t{attributeEntry}";
                if (output != null)
                    output(line);
            }
        }

        public void DumpENCModel(IHOENCDataModel model, TextWriter writer = null)
        {
        }
    }
}
