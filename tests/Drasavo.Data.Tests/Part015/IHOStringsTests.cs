/*
 * Checks IHOStrings in both directions. FormatAttributeString turns raw attribute text into
 * display words through its lookup table. GetEnumString looks up a single value. EncodeAttribute
 * turns typed values, dates and lists, into exchange text whose form depends on the attribute.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Xunit;

namespace Drasavo.Data.Tests.Part015
{
    public class IHOStringsTests
    {
        // --- raw attribute value to display text

        [Fact]
        public void FormatsStackedAndListedCodesThroughTheLookupTable()
        {
            // "/" becomes "over" and "," becomes a space, with codes 3, 1 and 4 shown as red,
            // white and green.
            Assert.Equal("red over white green", IHOStrings.FormatAttributeString(IHOAttribute.COLOUR, "3/1,4"));
            // A code with no table entry is shown as the number followed by "(unknown value)".
            Assert.Equal("red over 99(unknown value)", IHOStrings.FormatAttributeString(IHOAttribute.COLOUR, "3/99"));
        }

        [Fact]
        public void PassesStringsAndUnparsableDatesThrough()
        {
            Assert.Equal("Harbour, North", IHOStrings.FormatAttributeString(IHOAttribute.OBJNAM, "Harbour, North"));
            // Date text that is not a full date is passed through unchanged.
            Assert.Equal("--0501", IHOStrings.FormatAttributeString(IHOAttribute.DATSTA, "--0501"));
            // A null value gives null, unlike EncodeAttribute, which gives an empty string for
            // null.
            Assert.Null(IHOStrings.FormatAttributeString(IHOAttribute.COLOUR, null));
        }

        [Fact]
        public void GetEnumStringIsEmptyWithoutAnEntry()
        {
            Assert.Equal("green", IHOStrings.GetEnumString(IHOAttribute.COLOUR, 4));
            // A missing entry, or an attribute with no table at all, gives an empty string, not
            // the "(unknown value)" text.
            Assert.Equal(string.Empty, IHOStrings.GetEnumString(IHOAttribute.COLOUR, 99));
            Assert.Equal(string.Empty, IHOStrings.GetEnumString(IHOAttribute.OBJNAM, "x"));
        }

        // --- typed value to exchange text

        [Fact]
        public void EncodesDatesWithThePrecisionOfTheAttribute()
        {
            var t = new DateTime(2021, 3, 5, 14, 7, 9);
            // The same time is cut to the date for DATSTA, kept to the second for TIMEND, and cut
            // to hours and minutes for loctim.
            Assert.Equal("20210305", IHOStrings.EncodeAttribute(IHOAttribute.DATSTA, t));
            Assert.Equal("20210305140709", IHOStrings.EncodeAttribute(IHOAttribute.TIMEND, t));
            Assert.Equal("1407", IHOStrings.EncodeAttribute(IHOAttribute.loctim, t));
        }

        [Fact]
        public void EncodesListsItemByItem()
        {
            // Each item is encoded on its own and joined with commas, so a null item leaves an
            // empty slot between them.
            Assert.Equal("1,,3", IHOStrings.EncodeAttribute(IHOAttribute.COLOUR, new List<object> { 1, null, 3 }));
            Assert.Equal(string.Empty, IHOStrings.EncodeAttribute(IHOAttribute.COLOUR, null));
        }
    }
}
