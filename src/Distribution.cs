/*
 * Fixed to the live distribution, with a live API base and an empty custom base.
 */
namespace EnDecrypt.Core;

public static class Distribution
{
    public const string Name = "Live";

    public static bool LiveOnly => true;

    public static readonly (string Name, string Url)[] Bases =
    [
        ("Live", "https://rest-api.garveto.com/v3"),
        ("Custom", "")
    ];
}
