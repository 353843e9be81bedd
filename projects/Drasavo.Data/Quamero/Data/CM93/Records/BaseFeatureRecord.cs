/*
 * Holds an object label and an attribute list that FeatureRecord.UpdateFromBase copies into a
 * feature record.
 */
using System.Collections.Generic;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.CM93.Records
{
    public class BaseFeatureRecord
    {
        public List<IHOAttrValue> AttributeSet { get; set; } = new List<IHOAttrValue>();

        public int ObjectLabel { get; set; }
    }
}
