/*
 * Pins JsonTools output: Pretty indents by two spaces with newline breaks, Lenient repairs curly
 * quotes and trailing commas, and ReferenceObject writes a canonical one-line form.
 */
namespace EnDecrypt.Core.Tests;

public class JsonToolsTests
{
    /// <summary>
    /// Curly quotes make Pretty throw unless its second argument is true; empty containers stay as
    /// {} and [].
    /// </summary>
    [Fact]
    public void PrettyIndentsAndRepairsSmartQuotesOnlyWhenAsked()
    {
        Assert.Equal("{\n  \"a\": [\n    1,\n    {}\n  ],\n  \"b\": []\n}", JsonTools.Pretty("{\"a\":[1,{}],\"b\":[]}"));
        Assert.Throws<FormatException>(() => JsonTools.Pretty("{\u201ca\u201d: 1}"));
        Assert.Equal("{\n  \"a\": 1\n}", JsonTools.Pretty("{\u201ca\u201d: 1}", true));
    }

    [Fact]
    public void LenientAcceptsSmartQuotesAndATrailingComma() =>
        Assert.Equal("[\n  \"x\",\n  2\n]", JsonTools.Lenient("[\u201cx\u201d, 2,]"));

    /// <summary>
    /// Duplicate keys keep the last value in the first key's place and non-ASCII is escaped; 1.50
    /// becomes 1.5, 2e3 becomes 2000.0, -0 becomes 0, and a 30-digit integer stays exact.
    /// </summary>
    [Theory]
    [InlineData("{\"a\":1,\"b\":2,\"a\":3}", "{\"a\": 3, \"b\": 2}")]
    [InlineData("[\"é\\n\"]", "[\"\\u00e9\\n\"]")]
    [InlineData("[1.50, 2e3, 1e20, 1e-5, -0, 123456789012345678901234567890]", "[1.5, 2000.0, 1e+20, 1e-05, 0, 123456789012345678901234567890]")]
    public void ReferenceObjectIsCanonical(string text, string expected) => Assert.Equal(expected, JsonTools.ReferenceObject(text));

    /// <summary>
    /// Single quotes, trailing text and, for null, 130 nested arrays all throw FormatException.
    /// </summary>
    [Theory]
    [InlineData("{'a': 1}")]
    [InlineData("{\"a\": 1} x")]
    [InlineData(null)]
    public void ParseErrorsAreRefused(string? text) =>
        Assert.Throws<FormatException>(() => JsonTools.Pretty(text ?? new string('[', 130) + new string(']', 130)));
}
