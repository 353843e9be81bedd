/*
 * Holds per-attribute decoding metadata for CM93 dictionary attributes. Each entry is keyed by
 * IHOAttribute, cast from the int code the caller passes. The Add methods overwrite any earlier
 * entry for the same attribute. The lookups fall back when nothing is registered: Numeric for the
 * meta type, International for text, and a NumericAttr derived from IHO metadata for readers.
 * Value lists are created lazily and cached, so every caller shares, and may extend, one list per
 * attribute.
 */
using Quamero.Data.CM93.Decoding;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Tools;
using System;
using System.Collections.Generic;
using System.IO;

namespace Quamero.Data.CM93.Dictionary
{
    public class AttributeInfo
    {
        /// <summary>
        /// Signature for a function that reads one string from the current position of a
        /// BinaryReader.
        /// </summary>
        public delegate string StringReader(BinaryReader reader);

        public enum StringType
        {
            International,
            National,
            CharPair
        }

        /// <summary>
        /// Shared Type tokens for attribute kinds; MetaType returns Numeric whenever no type was
        /// registered for an attribute.
        /// </summary>
        public static readonly Type Array = typeof(int[]);
        public static readonly Type Numeric = typeof(int);
        public static readonly Type String = typeof(string);
        public static readonly Type Time = typeof(TimeSpan);
        public static readonly Type Date = typeof(DateTime);
        public static readonly Type Blob = typeof(byte[]);

        /// <summary>
        /// Explicit type per attribute, read only by MetaType.
        /// </summary>
        readonly Dictionary<IHOAttribute, Type> attributeTypeMeta = new Dictionary<IHOAttribute, Type>();
        /// <summary>
        /// Per-attribute NumericAttr overrides; when an attribute has none, NumericReader derives
        /// one from IHOAttributeMeta.
        /// </summary>
        readonly Dictionary<IHOAttribute, NumericAttr> numericBaseDecoders = new Dictionary<IHOAttribute, NumericAttr>();
        readonly Dictionary<IHOAttribute, StringType> textDecoders = new Dictionary<IHOAttribute, StringType>();
        readonly Dictionary<IHOAttribute, List<string>> attributeValues = new Dictionary<IHOAttribute, List<string>>();

        public void AddMetaType(int attribute, Type type)
        {
            // The int is cast without a range check, so any code becomes a key, even one that
            // matches no named IHOAttribute member; a second call for the same code replaces the
            // first.
            attributeTypeMeta[(IHOAttribute)attribute] = type;
        }
        
        public void AddReader(int attribute, NumericAttr reader)
        {
            numericBaseDecoders[(IHOAttribute)attribute] = reader;
        }

        public void AddText(int attribute, StringType stringType)
        {
            textDecoders[(IHOAttribute)attribute] = stringType;
        }

        /// <summary>
        /// The list returned is the real cached list, so add to that by e.g. AddRange. Returns as List instead of Array to improve this behaviour
        /// </summary>
        public List<string> GetAttributeValues(int attribute)
        {
            return GetAttributeValues((IHOAttribute)attribute);
        }
        
        /// <summary>
        /// The list returned is the real cached list, so add to that by e.g. AddRange. Returns as List instead of Array to improve this behaviour
        /// </summary>
        public List<string> GetAttributeValues(IHOAttribute attribute)
        {
            // The first request for an attribute creates and stores a list holding one empty
            // string, so index 0 of a list built here is always the empty string. For example, the
            // first call for X gives [""]; after a caller's AddRange(["a","b"]), the next call
            // returns ["", "a", "b"].
            if(!attributeValues.TryGetValue(attribute, out var values))
            {
                values = new List<string>{string.Empty};
                attributeValues[attribute] = values;
            }
            return values;
        }

        public void AddAttributeValueSet(int attribute, List<string> values)
        {
            var attr = (IHOAttribute) attribute;
            // Replaces any cached list outright, including one created lazily above; the list is
            // stored by reference and gets no leading empty entry.
            attributeValues[attr] = values;
        }

        public Type MetaType(IHOAttribute attribute)
        {
            if (!attributeTypeMeta.TryGetValue(attribute, out var type))
            {
                type = Numeric;
            }
            return type;
        }

        public NumericAttr NumericReader(IHOAttribute attribute)
        {
            if (!numericBaseDecoders.TryGetValue(attribute, out var reader))
            {
                // Without an override, the attribute's IHO meta type decides: array and enum
                // attributes get U8, and every other attribute goes to NumericAttr.Meta.
                var type = IHOAttributeMeta.MetaType(attribute);

                if (type.IsArray || type.IsEnum)
                {
                    // Returning here skips the final assignment, and the U8 default is never
                    // stored, so each call repeats the meta lookup.
                    return NumericAttr.U8;
                }
                
                reader = NumericAttr.Meta(attribute);
            }

            return reader;
        }

        public StringType TextAttribute(IHOAttribute attribute)
        {
            if (!textDecoders.TryGetValue(attribute, out var stype))
            {
                // International is the default when no text type was registered.
                stype = StringType.International;
            }

            return stype;
        }
    }
}
