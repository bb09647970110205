/*
 * Tests the helpers in QuizApp.Extensions: PluralFormatProvider used with string.Format, and the
 * two compression pairs Zip with Unzip and Zipp with Unzipp.
 */
using System;
using System.IO;
using QuizApp.Extensions;
using Xunit;

namespace QuizApp.Tests
{
    public class ExtensionsTests
    {
        [Theory]
        [InlineData("{0:0;day;days}", 2, "2 days")]
        [InlineData("{0:0;day;days}", 1, "1 day")]
        [InlineData("{0:item;items}", 3, "3 items")]
        [InlineData("{0:0.00}", 2.5, "2.50")]
        [InlineData("{0}", 7, "7")]
        public void PluralFormatPicksTheFormForTheNumber(string format, double value, string expected)
        {
            Assert.Equal(expected, string.Format(new PluralFormatProvider(), format, value));
        }

        [Fact]
        public void PluralFormatOfANonNumberThrowsAFormatException()
        {
            Assert.Throws<FormatException>(() => string.Format(new PluralFormatProvider(), "{0:0;day;days}", "many"));
        }

        [Fact]
        public void CompressedTextComesBackWhole()
        {
            var text = "Ünïcode text, " + new string('x', 10000);

            Assert.Equal(text, text.Zip().Unzip());
            Assert.Equal(text, text.Zipp().Unzipp());
            Assert.NotEqual(text.Zip(), text.Zipp());
        }

        [Fact]
        public void UnzipOfBadDataThrows()
        {
            // Ten arbitrary bytes are not a compressed stream.
            Assert.ThrowsAny<InvalidDataException>(() => new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }.Unzip());
            // Neither pair reads the other's output: Unzipp throws on what Zip wrote.
            Assert.ThrowsAny<InvalidDataException>(() => "text".Zip().Unzipp());
        }
    }
}
