/*
 * Exercises Crypto through fixed known answers per mode, round trips of non-ASCII text, decryption
 * of a pasted link, rejection of bad input, and ConvertText, which either encrypts or decrypts and
 * can URL-encode the result.
 */
namespace EnDecrypt.Core.Tests;

public class CryptoTests
{
    /// <summary>
    /// GCM goes through EncryptWithNonce with nonce bytes 0 to 11 so its output repeats, and its
    /// expected hex begins with those bytes; the ECB and CBC answers are Base64.
    /// </summary>
    [Theory]
    [InlineData(Algorithm.ECB, "hello", "LdfwP4C6o/zvbXYyBAItdA==")]
    [InlineData(Algorithm.ECB, "hello world, hello world!", "GDIb781RQ+UPdKebrwxpOI0hhAMrhn6sqci/4RkLxm4=")]
    [InlineData(Algorithm.CBC, "hello world, hello world!", "GDIb781RQ+UPdKebrwxpOH2dqXfWZTI6nPzCjoeazI8=")]
    [InlineData(Algorithm.GCM, "hello", "000102030405060708090a0b7dcbcb07437c97c4834f65018ac1c900d556e46d44")]
    public void EncryptMatchesKnownAnswers(Algorithm algorithm, string text, string expected) =>
        Assert.Equal(expected, algorithm == Algorithm.GCM
            ? Crypto.EncryptWithNonce(text, "key", algorithm, Enumerable.Range(0, 12).Select(i => (byte)i).ToArray())
            : Crypto.Encrypt(text, "key", algorithm));

    /// <summary>
    /// Hangul, an em dash and an accented letter check that non-ASCII text survives every mode.
    /// </summary>
    [Theory]
    [InlineData(Algorithm.ECB)]
    [InlineData(Algorithm.CBC)]
    [InlineData(Algorithm.GCM)]
    public void DecryptReversesEncrypt(Algorithm algorithm) =>
        Assert.Equal("안녕 — café", Crypto.Decrypt(Crypto.Encrypt("안녕 — café", "secret", algorithm), "secret", algorithm));

    /// <summary>
    /// Decrypt trims the input, pulls the encrypted query value out of a full link, undoes its
    /// percent-escaping, and ignores the other parameters and the fragment.
    /// </summary>
    [Fact]
    public void DecryptReadsThePastedLink()
    {
        var cipher = Crypto.Encrypt("{\"sid\":\"1\"}", "secret", Algorithm.CBC);
        Assert.Equal("{\"sid\":\"1\"}", Crypto.Decrypt($" https://host/face-auth?x=1&encrypted={Uri.EscapeDataString(cipher)}#top ", "secret", Algorithm.CBC));
    }

    /// <summary>
    /// A blank key throws ArgumentException; blank input, a repeated encrypted parameter, GCM hex
    /// with a non-hex prefix or cut short, and the CBC value AAAA each throw FormatException.
    /// </summary>
    [Theory]
    [InlineData(" ", "LdfwP4C6o/zvbXYyBAItdA==", Algorithm.ECB, typeof(ArgumentException))]
    [InlineData("key", "  ", Algorithm.ECB, typeof(FormatException))]
    [InlineData("key", "https://host/?encrypted=a&encrypted=b", Algorithm.ECB, typeof(FormatException))]
    [InlineData("key", "zz000102030405060708090a0b7dcbcb07437c97c4834f65018ac1c900d556e46d44", Algorithm.GCM, typeof(FormatException))]
    [InlineData("key", "000102030405060708090a0b7dcbcb07437c97c4834f65018ac1c9", Algorithm.GCM, typeof(FormatException))]
    [InlineData("key", "AAAA", Algorithm.CBC, typeof(FormatException))]
    public void DecryptRefusesBadInput(string key, string input, Algorithm algorithm, Type error) =>
        Assert.Throws(error, () => Crypto.Decrypt(input, key, algorithm));

    /// <summary>
    /// The first flag selects decryption and the second URL-encodes; a CBC round trip returns
    /// compact JSON with 1.50 as 1.5, é escaped and key order kept, and empty text is refused.
    /// </summary>
    [Fact]
    public void ConvertTextCanonicalizesJsonForCbcAndEncodesOnRequest()
    {
        var cipher = Crypto.ConvertText("{ \"b\":1.50, \"a\":\"é\" }", "key", Algorithm.CBC, false, false);
        Assert.Equal("{\"b\": 1.5, \"a\": \"\\u00e9\"}", Crypto.ConvertText(cipher, "key", Algorithm.CBC, true, false));
        Assert.Equal(Crypto.Encode(Crypto.Encrypt("a b", "key", Algorithm.ECB)), Crypto.ConvertText("a b", "key", Algorithm.ECB, false, true));
        Assert.Throws<FormatException>(() => Crypto.ConvertText("", "key", Algorithm.ECB, false, false));
    }
}
