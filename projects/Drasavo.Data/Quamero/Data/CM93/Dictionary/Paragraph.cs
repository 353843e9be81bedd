/*
 * Tags a dictionary section with its ParagraphType and holds no other data.
 */
using System;

namespace Quamero.Data.CM93.Dictionary
{
    public class Paragraph
    {
        public ParagraphType Type { get; set; }
    }
}
