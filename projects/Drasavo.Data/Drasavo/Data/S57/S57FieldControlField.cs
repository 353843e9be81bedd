/*
 * Holds the parent/child tag pair string for a descriptive record's field control field and
 * encodes it under tag 0000. The distinct tags in that string are worked out on first access to
 * FieldTags and then cached.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.Data.S57
{
    public class S57FieldControlField : S57BaseField
    {
        string tagPairs;
        List<string> distinctTags;
        const string cTag = "0000";

        public S57FieldControlField(string tagPairs)
        {
            if (tagPairs == null)
                throw new ArgumentNullException(nameof(tagPairs));
            this.tagPairs = tagPairs;
        }

        public IEnumerable<string> FieldTags
        {
            get
            {
                if (distinctTags == null)
                    DecodePairsString();
                return distinctTags;
            }
        }

        void DecodePairsString()
        {
            distinctTags = new List<string>();
            var set = new HashSet<string>();
            // Cuts the string into 4-character tags and keeps the first occurrence of each, in
            // order, so 0001DSIDDSIDDSSI gives 0001, DSID, DSSI. A length not divisible by 4 makes
            // Substring throw.
            for (int i = 0; i < tagPairs.Length; i += 4)
            {
                var tagPair = tagPairs.Substring(i, 4);
                if (!set.Add(tagPair))
                    continue;
                distinctTags.Add(tagPair);
            }
        }

        public override FieldArea EncodeField()
        {
            using (FieldAreaEncoder fieldEncoder = new FieldAreaEncoder())
            {
                FieldControls.FieldControlField.EncodeToField(fieldEncoder);
                // A unit terminator separates the field controls from the pair string.
                fieldEncoder.AddBytes(new[] { FieldArea.UnitTerminator });
                fieldEncoder.AddISO8859String(tagPairs);
                return fieldEncoder.ToField(cTag, false);
            }
        }
    }
}
