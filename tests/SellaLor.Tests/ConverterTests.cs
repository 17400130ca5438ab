using SellaLor.Converters;
using Xunit;

namespace SellaLor.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Each pair must convert both ways with nothing lost. Latin letters, digits and commas
        /// pass through unchanged.
        /// </summary>
        [Theory]
        [InlineData("မြန်မာ", "\u103B\u1019\u1014\u1039\u1019\u102C")]                    // medial RA before the consonant
        [InlineData("ကျေးဇူး", "\u1031\u1000\u103A\u1038\u1007\u1030\u1038")]             // vowel E first, medial YA
        [InlineData("ပြော", "\u1031\u103B\u1015\u102C")]                                 // vowel E and medial RA
        [InlineData("အင်္ဂလိပ်", "\u1021\u1002\u1064\u101C\u102D\u1015\u1039")]         // kinzi after its consonant
        [InlineData("သင်္ဘော", "\u101E\u1031\u1018\u1064\u102C")]                        // kinzi with vowel E
        [InlineData("ကမ္ဘာ", "\u1000\u1019\u107B\u102C")]                                // stacked consonant glyph
        [InlineData("WaLoan 1,000 Kyats", "WaLoan 1,000 Kyats")]
        public void ConvertsBothWays(string unicode, string zawgyi)
        {
            Assert.Equal(zawgyi, Converter.Uni2ZG(unicode));
            Assert.Equal(unicode, zawgyi.ZG2Uni());
        }
    }
}
