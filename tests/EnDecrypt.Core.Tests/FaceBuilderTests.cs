/*
 * Covers FaceBuilder's link handling: Parse splits a face-auth URL into base, region label and pid
 * and rejects other links, ReplacePid rewrites the pid parameter, and Generate encrypts a
 * sid-plus-options JSON payload into a new link.
 */
namespace EnDecrypt.Core.Tests;

public class FaceBuilderTests
{
    /// <summary>
    /// Parse trims, lowercases the host, drops the default 443 port and the query to form Base,
    /// maps the host to a region label, and unescapes pid, giving empty when it is absent.
    /// </summary>
    [Theory]
    [InlineData("https://form-dev.idcheck-forms.example/face-auth?pid=p%201", "https://form-dev.idcheck-forms.example/face-auth", "Develop (US)", "p 1")]
    [InlineData("https://FORM-DEV-KR.idcheck-forms.example:443/face-auth?x=1&pid=abc", "https://form-dev-kr.idcheck-forms.example/face-auth", "Develop (KR)", "abc")]
    [InlineData(" https://form.idcheck-forms.example/face-auth ", "https://form.idcheck-forms.example/face-auth", "Live", "")]
    public void ParseReadsBaseRegionAndPid(string url, string expectedBase, string region, string pid)
    {
        var parsed = FaceBuilder.Parse(url);
        Assert.Equal((expectedBase, region, pid), (parsed.Base, parsed.Region, parsed.Pid));
    }

    /// <summary>
    /// Plain http, a non-default port, another path, an unknown host and a repeated pid are each
    /// refused.
    /// </summary>
    [Theory]
    [InlineData("http://form.idcheck-forms.example/face-auth?pid=1")]
    [InlineData("https://form.idcheck-forms.example:8443/face-auth?pid=1")]
    [InlineData("https://form.idcheck-forms.example/other?pid=1")]
    [InlineData("https://evil.example/face-auth?pid=1")]
    [InlineData("https://form.idcheck-forms.example/face-auth?pid=1&pid=2")]
    public void ParseRefusesOtherLinks(string url) => Assert.Throws<FormatException>(() => FaceBuilder.Parse(url));

    /// <summary>
    /// The trimmed, escaped pid takes the first pid's slot and later pids are dropped; with no pid
    /// it goes before the existing query.
    /// </summary>
    [Theory]
    [InlineData("https://form.idcheck-forms.example/face-auth?a=1&pid=old&b=2&pid=x", "https://form.idcheck-forms.example/face-auth?a=1&pid=new%20id&b=2")]
    [InlineData("https://form.idcheck-forms.example/face-auth?a=1", "https://form.idcheck-forms.example/face-auth?pid=new%20id&a=1")]
    public void ReplacePidPutsTheNewPidInTheFirstPlace(string url, string expected) =>
        Assert.Equal(expected, FaceBuilder.ReplacePid(url, " new id "));

    private const string Url = "https://form.idcheck-forms.example/face-auth?pid=P1";

    /// <summary>
    /// Generate trims sid and lang, lowercases lang, drops blank options, puts sid first in the
    /// JSON, and appends encrypted and lang after the existing query; the resulting Url decrypts
    /// back to that JSON.
    /// </summary>
    [Fact]
    public void GenerateBuildsAnEncryptedLink()
    {
        var link = FaceBuilder.Generate(Url, "P1", " 42 ", "key", " EN ", new() { ["mainColor"] = "#1A2B3C", ["token"] = " " }, Algorithm.GCM);
        Assert.Equal("{\"sid\":\"42\",\"mainColor\":\"#1A2B3C\"}", link.Json);
        Assert.Equal($"https://form.idcheck-forms.example/face-auth?pid=P1&encrypted={link.Ciphertext}&lang=en", link.Url);
        Assert.Equal(link.Json, Crypto.Decrypt(link.Url, "key", Algorithm.GCM));
    }

    /// <summary>
    /// Refused cases: a pid that differs from the link's only by case, a blank sid, a color without
    /// its leading #, and an unknown language code.
    /// </summary>
    [Theory]
    [InlineData("p1", "42", "", "")]
    [InlineData("P1", " ", "", "")]
    [InlineData("P1", "42", "", "1A2B3C")]
    [InlineData("P1", "42", "xx", "")]
    public void GenerateRefusesBadValues(string pid, string sid, string lang, string color) =>
        Assert.Throws<FormatException>(() => FaceBuilder.Generate(Url, pid, sid, "key", lang, new() { ["innerColor"] = color }, Algorithm.ECB));
}
