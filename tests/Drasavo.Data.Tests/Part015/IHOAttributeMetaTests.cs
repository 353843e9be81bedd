/*
 * Checks how IHOAttributeMeta.TryParse maps text to IHOAttribute codes, and that enum names still
 * round-trip. The first test covers exact acronyms, names written with a dollar sign, and case.
 * The second walks every IHOAttribute and GeoObjectLabel name, skipping extension ranges and codes
 * shared by several names. For attributes it checks that TryParse gives the code back. For labels
 * it checks that ToString gives the name back.
 */
using System;
using System.Linq;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Tools;
using Xunit;

namespace Drasavo.Data.Tests.Part015
{
    public class IHOAttributeMetaTests
    {
        [Fact]
        public void TryParseFindsExactAcronymsAndDollarNames()
        {
            // TryParse writes its result through the ref argument, so a starting value is needed.
            IHOAttribute a = IHOAttribute.META_NULL;
            Assert.True(IHOAttributeMeta.TryParse("DRVAL1", ref a));
            Assert.Equal(IHOAttribute.DRVAL1, a);
            // "$CHARS" maps to the member spelt with a leading underscore, _CHARS.
            Assert.True(IHOAttributeMeta.TryParse("$CHARS", ref a));
            Assert.Equal(IHOAttribute._CHARS, a);
            // Matching is case-sensitive: the lower-case acronym is not found.
            Assert.False(IHOAttributeMeta.TryParse("drval1", ref a));
        }

        // The names beyond the S-57 set have codes of their own (attributes from 30001,
        // labels from 0x3001): each S-57 code must still give back its acronym, which TryParse
        // and the S-52 lookup keys rely on.
        [Fact]
        public void EveryS57AcronymStillNamesItsCode()
        {
            var attrNames = Enum.GetNames<IHOAttribute>();
            foreach (var name in attrNames)
            {
                var code = Enum.Parse<IHOAttribute>(name);
                // Aliases are skipped because a code carried by several names can only give back
                // one of them.
                if ((int)code >= 30001 || attrNames.Count(n => Enum.Parse<IHOAttribute>(n) == code) > 1)
                    continue;
                IHOAttribute parsed = IHOAttribute.META_NULL;
                // A leading underscore in an enum name is parsed in its dollar form.
                Assert.True(IHOAttributeMeta.TryParse(name.StartsWith("_") ? "$" + name.Substring(1) : name, ref parsed), name);
                Assert.Equal(code, parsed);
            }

            var labelNames = Enum.GetNames<GeoObjectLabel>();
            foreach (var name in labelNames)
            {
                var label = Enum.Parse<GeoObjectLabel>(name);
                // Only the label range from 0x3001 up to 0x30FF is skipped, along with labels
                // shared by several names.
                if ((int)label >= 0x3001 && (int)label < 0x3100 || labelNames.Count(n => Enum.Parse<GeoObjectLabel>(n) == label) > 1)
                    continue;
                Assert.Equal(name, label.ToString());
            }
        }
    }
}
