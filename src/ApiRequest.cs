namespace EnDecrypt.Core;

/// <summary>One API request, with a <c>curl.exe</c> line that reproduces it.</summary>
public record ApiRequest(string Method, string Url, string Key, string? Body = null)
{
    /// <summary>Quotes one argument for PowerShell, where both quote characters use the same '' escape.</summary>
    private static string Shell(string text) => "'" + text.Replace("'", "''") + "'";

    // curl.exe rather than the bare PowerShell verb: `curl` without the `.exe`
    // is an alias for Invoke-WebRequest, which does not understand those flags.
    public string Curl => $"curl.exe --request {Method} {Shell(Url)} --header {Shell($"x-api-key: {Key}")}"
        + (Body is null ? "" : $" --header 'Content-Type: application/json' --data-raw {Shell(Body)}");
}
