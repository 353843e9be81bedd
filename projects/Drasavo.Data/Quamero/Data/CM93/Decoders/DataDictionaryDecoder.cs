/*
 * Reads a binary dictionary stream: a fixed header, then a counted run of articles, each holding a
 * counted run of typed paragraphs. Each article is stored in one of Dictionary's two maps, object
 * or attribute, keyed by its 16-bit value. Attribute-type and predefined-value paragraphs add
 * per-value metadata, readers, string kinds and value lists to AttributeInfo. Decode must drive
 * the calls, because DecodeHeader sets the article count that the article loop depends on. Nothing
 * seeks between records, so every read has to consume exactly its record's bytes.
 */
using Quamero.Data.CM93.Decoding;
using Quamero.Data.CM93.Dictionary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Quamero.Data.CM93.Decoders
{
    /// <summary>
    /// Decode never resets Dictionary, AttributeInfo or DecodeErrors, so decoding a second stream
    /// with the same instance adds to the results of the first.
    /// </summary>
    public class DataDictionaryDecoder
    {
        public DataDictionary Dictionary { get; private set; } = new DataDictionary();
        public AttributeInfo AttributeInfo { get; private set; } = new AttributeInfo();
        /// <summary>
        /// Decode reports success by checking whether this list is empty at the end.
        /// </summary>
        public List<string> DecodeErrors { get; private set; } = new List<string>();

        /// <summary>
        /// Set by DecodeHeader from a 16-bit field, so it is at most 65535; Decode reads exactly
        /// this many articles.
        /// </summary>
        private uint articleCount;

        public bool Decode(Stream input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // The third argument leaves the caller's stream open when the reader is disposed at
            // the end of the block.
            using (BinaryReader reader = new BinaryReader(input, System.Text.Encoding.UTF8, true))
            {
                // This must come first: it sets articleCount and leaves the reader positioned at
                // the first article.
                DecodeHeader(reader);

                // Articles are read back to back, so a misread article shifts every article after
                // it.
                for (int n = 0; n < articleCount; n++)
                {
                    DecodeArticle(reader);
                }
            }

            // True only if no error was recorded during this call or any earlier call on this
            // instance.
            return DecodeErrors.Count == 0;
        }

        /// <summary>
        /// The header is 260 bytes: two single-byte version fields, a little-endian 16-bit article
        /// count, a 128-byte padded description and 128 reserved bytes.
        /// </summary>
        internal void DecodeHeader(BinaryReader reader)
        {
            Dictionary.Version = reader.ReadByte();
            Dictionary.SubVersion = reader.ReadByte();
            articleCount = reader.ReadUInt16();
            Dictionary.Description = DecodingHelper.ReadNullPaddedString(reader, 128);
            // The reserved bytes are read only to move the stream to the first article.
            var reserved = reader.ReadBytes(128);

        }

        /// <summary>
        /// An article is a kind byte (0 means object, any other value means attribute), a 16-bit
        /// value, a 6-byte padded acronym, a 16-bit paragraph count and then the paragraphs
        /// themselves.
        /// </summary>
        internal void DecodeArticle(BinaryReader reader)
        {
            bool isObject = reader.ReadByte() == 0;
            ushort binaryClassOrAttrType = reader.ReadUInt16();

            ArticleBase article;
            if (isObject)
            {
                var articleObject = new ObjectArticle { Value = binaryClassOrAttrType, Acronym = DecodingHelper.ReadNullPaddedString(reader, 6) };
                article = articleObject;
                Dictionary.ObjectArticles[binaryClassOrAttrType] = articleObject;
            }
            else
            {
                // The attribute's type is not stored here; the type paragraph registers it in
                // AttributeInfo under this article's Value.
                var attribute = new AttributeArticle { AttrType = null, Value = binaryClassOrAttrType, Acronym = DecodingHelper.ReadNullPaddedString(reader, 6) };
                article = attribute;
                Dictionary.AttributeArticles[binaryClassOrAttrType] = attribute;
            }

            // A count of zero gives an article with no paragraphs, which ends right after this
            // field.
            ushort AssocWords = reader.ReadUInt16();
            for (var i = 0; i < AssocWords; i++)
            {
                ReadParagraph(reader, article);
            }


        }

        /// <summary>
        /// Each paragraph starts with the stream offset of the next paragraph, and its length is
        /// that offset minus this paragraph's start. The ushort cast keeps the subtraction modulo
        /// 65536, so a truncated offset still yields the right length. For example, at position
        /// 70000 a stored offset of 4476 gives 4476 - 70000 = -65524, which becomes 12.
        /// </summary>
        internal void ReadParagraph(BinaryReader reader, ArticleBase article)
        {
            var pos = reader.BaseStream.Position;
            ushort nextBase = reader.ReadUInt16();
            ushort nextLength = (ushort)(nextBase - pos);

            // The type byte alone decides how the rest of the paragraph is read.
            Paragraph paragraph = new Paragraph { Type = (ParagraphType)reader.ReadByte() };


            // Every case must consume exactly the bytes of its paragraph, because nothing seeks to
            // the next paragraph; an unknown type skips the rest of its paragraph using the
            // computed length.
            switch (paragraph.Type)
            {
                default:
                    // The offset (2 bytes) and type (1 byte) are already read.
                    reader.ReadBytes(nextLength - 3);
                    break;
                // The 2-byte flags value is read only to step past it.
                case ParagraphType.ObjectClassOrAttributeFlags:
                    dump("Attribute Flags");
                    reader.ReadUInt16();
                    break;
                // The long name, minimum, maximum and format-string bodies are each one terminated
                // string, so reading that string ends the paragraph.
                case ParagraphType.ObjectClassOrAttributeLongName:
                    dump("Long Name");
                    DecodingHelper.ReadNullTerminatedString(reader);
                    break;
                // The body is a 16-bit count followed by that many 16-bit values; a count of 3
                // consumes 2 + 6 = 8 bytes.
                case ParagraphType.ListOfAllowedAttributes:
                    {
                        dump("Allowed Attributes");
                        ushort count = reader.ReadUInt16();
                        List<ushort> allowedAttributes = new List<ushort>(count);
                        for (int i = 0; i < count; i++)
                        {
                            allowedAttributes.Add(reader.ReadUInt16());
                        }

                        break;
                    }
                // The type is registered under the article's Value; this paragraph's body is only
                // the 2-byte type code.
                case ParagraphType.AttributeType:
                    dump("Attribute Type");
                    AddAttributeType(reader, article as AttributeArticle);
                    break;
                // The values are stored by the article's Value, so the same path is taken for
                // object and attribute articles.
                case ParagraphType.PreDefinedValues:
                    dump("Predefined Values");
                    AddPreDefinedValues(reader, article);
                    break;
                case ParagraphType.MinimumValue:
                    dump("Minimum Value");
                    DecodingHelper.ReadNullTerminatedString(reader);
                    break;
                case ParagraphType.MaximumValue:
                    dump("Maximum Value");
                    DecodingHelper.ReadNullTerminatedString(reader);
                    break;
                case ParagraphType.AttributeFormatString:
                    dump("Format String");
                    DecodingHelper.ReadNullTerminatedString(reader);
                    break;
                // The 2-byte descriptor reference is read only to step past it.
                case ParagraphType.ObjectDescriptorAttribute:
                    dump("Descr. Attribute");
                    reader.ReadUInt16();
                    break;
            }
        }

        /// <summary>
        /// Maps the 16-bit type code to entries in AttributeInfo under the article's Value. Numeric
        /// and array kinds get a meta type and a numeric reader, and string kinds get a meta type
        /// and a string kind. For example, code 0x0F registers Numeric with the UF16_10 reader.
        /// </summary>
        private void AddAttributeType(BinaryReader reader, AttributeArticle article)
        {

            var attrType = reader.ReadUInt16();
            // With Conditional dump, this interpolated string is not even built outside DEBUG
            // builds.
            dump($"Type 0x{attrType:X2}");
            switch (attrType)
            {
                case 0x01: // E8
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.E8);
                    break;
                case 0x02: // Array E8
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Array);
                    AttributeInfo.AddReader(article.Value, NumericAttr.E8);
                    break;
                case 0x04: // S8
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.S8);
                    break;
                case 0x05: // S16
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.S16);
                    break;
                case 0x06: // S32
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.S32);
                    break;
                // Time and Date register only a meta type, with no reader or string kind.
                case 0x07: // Time
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Time);
                    break;
                case 0x08: // International string
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.String);
                    AttributeInfo.AddText(article.Value, AttributeInfo.StringType.International);
                    break;
                case 0x09: // Date
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Date);
                    break;
                case 0x0A: // Dictionary String
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.String);
                    AttributeInfo.AddText(article.Value, AttributeInfo.StringType.CharPair);
                    break;
                case 0x0E: // E16
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.E16);
                    break;
                case 0x0F: // UF16_10
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.UF16_10);
                    break;
                case 0x10: // UF16_100
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.UF16_100);
                    break;
                case 0x11: // SF16_10
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.SF16_10);
                    break;
                case 0x12: // UF32_10
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.UF32_10);
                    break;
                case 0x13: // SF32_10
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.SF32_10);
                    break;
                case 0x14: // SF32_100
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.SF32_100);
                    break;
                case 0x16: // Array E16
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Array);
                    AttributeInfo.AddReader(article.Value, NumericAttr.E16);
                    break;
                case 0x21: // National string
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.String);
                    AttributeInfo.AddText(article.Value, AttributeInfo.StringType.National);
                    break;
                case 0x22: // U8
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.U8);
                    break;
                case 0x23: // U16
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.U16);
                    break;
                case 0x24: // U32
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    AttributeInfo.AddReader(article.Value, NumericAttr.U32);
                    break;
                // This code gets the Numeric meta type but no reader, unlike the other numeric
                // codes.
                case 0x32: // International dictionary Atrribute
                    AttributeInfo.AddMetaType(article.Value, AttributeInfo.Numeric);
                    break;
                // These codes and any unlisted code register nothing, and the paragraph still ends
                // after its two type bytes.
                case 0x03: // Only valid in Decision Table
                case 0x0B: // Only valid in Decision Table
                case 0x0C: // Only valid in Decision Table
                case 0x0D: // Only valid in Decision Table
                case 0x15: // Only valid in Decision Table
                case 0x17: // Not used
                case 0x18: // Only valid in Decision Table
                case 0x19: // Bit fields
                case 0x1A: // Only valid in Decision Table
                case 0x1B: // Only valid in Decision Table
                case 0x1C: // Only valid in Decision Table
                case 0x1D: // Only valid in Decision Table
                case 0x1E: // Only valid in Decision Table
                case 0x1F: // Only valid in Decision Table
                case 0x20: // Only valid in Decision Table
                default:
                    break;
            }

        }

        /// <summary>
        /// Appends to the list that AttributeInfo holds for the article's Value, so earlier entries
        /// for the same value are kept. A count of 2 reads two terminated strings and adds them in
        /// order.
        /// </summary>
        private void AddPreDefinedValues(BinaryReader reader, ArticleBase article)
        {
            var values = AttributeInfo.GetAttributeValues(article.Value);
            ushort count = reader.ReadUInt16();
            for (var i = 0; i < count; i++)
            {
                string s = DecodingHelper.ReadNullTerminatedString(reader);
                dump(s);
                values.Add(s);
            }
        }

        /// <summary>
        /// Calls to dump, along with their argument expressions, are left out of non-DEBUG builds,
        /// and the body is empty even in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void dump(string s)
        {
        }

    }
}
