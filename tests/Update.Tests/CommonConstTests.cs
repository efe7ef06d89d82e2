/*
 * Checks that CommonConst turns an index into a letter in full-width and half-width form, for
 * example 3 into C and 6 into X.
 */
using cyrania;
using Xunit;

namespace UpdateTests
{
    [Collection("Program")]
    public class CommonConstTests
    {
        [Fact]
        public void SiteiIdxToString_GivesFullAndHalfWidthLetters()
        {
            Assert.Equal("Ｃ", CommonConst.SiteiIdxToString(3));
            Assert.Equal("C", CommonConst.SiteiIdxToStringHan(3));
            Assert.Equal("Ｘ", CommonConst.SiteiIdxToString(6));
            Assert.Equal("X", CommonConst.SiteiIdxToStringHan(6));
            // Index 7 gives a blank: a full-width space in one form and an ASCII space in the
            // other.
            Assert.Equal("　", CommonConst.SiteiIdxToString(7));
            Assert.Equal(" ", CommonConst.SiteiIdxToStringHan(7));
        }
    }
}
