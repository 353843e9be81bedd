/*
 * Defines dictionary article records. ArticleBase pairs an acronym with its ushort code,
 * AttributeArticle adds the value Type and the NumericAttr used to read it, and ObjectArticle adds
 * nothing to the base.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.CM93.Decoding;
using Quamero.Data.IHO;

namespace Quamero.Data.CM93.Dictionary
{
    public class ArticleBase
    {
        public string Acronym { get; set; }
        public ushort Value { get; set; }

        public override string ToString()
        {
            return $"{Acronym}: {Value}";
        }
    }

    public class AttributeArticle : ArticleBase
    {
        public Type AttrType { get; set; }
        public NumericAttr NumericHandler { get; set; }
        
        public override string ToString()
        {
            // The code is shown through the IHOAttribute enum, which prints a member name, or the
            // bare number when no member has that value.
            return $"{Acronym}: {(IHOAttribute) Value}";
        }
    }
    
    public class ObjectArticle : ArticleBase
    {
    }
}
