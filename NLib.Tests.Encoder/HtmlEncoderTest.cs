using System.Text;
using Xunit;
using NLib.Encoder;

namespace NLib.Tests.Encoder
{
    /// <summary>
    /// <see cref="HtmlEncoder"/>的单元测试。
    /// </summary>
    public class HtmlEncoderTest
    {
        /// <summary>
        /// Only the Chinese characters become hexadecimal references; the ASCII "Great Wall" passes
        /// through unchanged.
        /// </summary>
        private const string CHINESE_SRC = "万里长城是Great Wall";
        /// <summary>
        /// Each reference is the code point in uppercase hex, e.g. 万 is U+4E07, giving
        /// &amp;#x4E07;.
        /// </summary>
        private const string CHINESE_TGT = "&#x4E07;&#x91CC;&#x957F;&#x57CE;&#x662F;Great Wall";

        /// <summary>
        /// Quotes and ampersand become named entities such as &amp;quot; and &amp;amp;, not numeric
        /// references, so this pair checks the named path; decoding the target must give back this
        /// exact source.
        /// </summary>
        private const string NORMAL_SRC = "\"bread\" & \"butter\"";
        private const string NORMAL_TGT = "&quot;bread&quot; &amp; &quot;butter&quot;";

        [Fact]
        public void Test_Encode_Normal() => Assert.True(HtmlEncoder.Encode(NORMAL_SRC, new EncoderOption { NumberRadix = NumberRadix.Hexadecimal }) == NORMAL_TGT);

        [Fact]
        public void Test_Encode_Chinese() => Assert.True(HtmlEncoder.Encode(CHINESE_SRC, new EncoderOption { NumberRadix = NumberRadix.Hexadecimal }) == CHINESE_TGT);

        [Fact]
        public void Test_Decode_Normal() => Assert.True(HtmlEncoder.Decode(NORMAL_TGT) == NORMAL_SRC);

        [Fact]
        public void Test_Decode_Chinese() => Assert.True(HtmlEncoder.Decode(CHINESE_TGT) == CHINESE_SRC);

        [Fact]
        public void Test_Encode_Default() => Assert.True(HtmlEncoder.Encode("\u00e9\u0101a") == "&eacute;&#257;a");

        [Fact]
        public void Test_Decode_SurrogatePair() => Assert.True(HtmlEncoder.Decode("&#x1F600;") == "\uD83D\uDE00");

        /// <summary>
        /// An unknown name, "&amp;;", a number that does not parse or is above U+10FFFF and a '&amp;'
        /// with no ';' before the next '&amp;' or the end are copied verbatim, and the reference after
        /// them is still decoded.
        /// </summary>
        [Fact]
        public void Test_Decode_Verbatim() => Assert.True(HtmlEncoder.Decode("&bogus; &; &#xZZ; &#x110000; & &lt; & x") == "&bogus; &; &#xZZ; &#x110000; & < & x");

        [Fact]
        public void Test_Decode_CaseSensitive() => Assert.True(HtmlEncoder.Decode("&Auml;&auml;") == "\u00c4\u00e4");
    }
}
