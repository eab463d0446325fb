/*
 * Pins ApiRequest.Curl output: arguments are single-quoted with inner quotes doubled, the key is
 * sent as x-api-key, and Content-Type with --data-raw is added only for a non-null body.
 */
namespace EnDecrypt.Core.Tests;

public class ApiRequestTests
{
    [Theory]
    [InlineData(null, "curl.exe --request GET 'https://h/a?q=it''s' --header 'x-api-key: k'")]
    [InlineData("{\"n\":\"it's\"}", "curl.exe --request GET 'https://h/a?q=it''s' --header 'x-api-key: k' --header 'Content-Type: application/json' --data-raw '{\"n\":\"it''s\"}'")]
    public void CurlQuotesForPowerShell(string? body, string expected) =>
        Assert.Equal(expected, new ApiRequest("GET", "https://h/a?q=it's", "k", body).Curl);
}
