/*
 * Pairs an object class code with an attribute code. ToString casts each to the GeoObjectLabel and
 * IHOAttribute enums, so a value with no named member prints as its number. Null is the default
 * value, with both codes zero.
 */
using Quamero.Data.IHO;
using System;

namespace Quamero.Data.CM93.Decoding
{
    public struct ObjectAttributeCode
    {
        public ushort Object;
        public ushort Attribute;
        public static readonly ObjectAttributeCode Null = default;

        public override string ToString()
        {
            return $"{(GeoObjectLabel)Object}/{(IHOAttribute)Attribute}";
        }
    }
}
