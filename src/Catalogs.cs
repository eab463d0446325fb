/*
 * Loads three JSON catalogs embedded in the assembly when the class is first used, matching
 * property names case-insensitively and sorting countries by name.
 */
using System.Text.Json;

namespace EnDecrypt.Core;

public static class Catalogs
{
    private static T Read<T>(string name)
    {
        var assembly = typeof(Catalogs).Assembly;
        // Single throws unless exactly one resource name ends with a dot plus the file name, so a
        // missing or duplicated file fails type initialization.
        var resource = assembly.GetManifestResourceNames().Single(x => x.EndsWith("." + name, StringComparison.Ordinal));
        using var stream = assembly.GetManifestResourceStream(resource)!;
        return JsonSerializer.Deserialize<T>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
    }

    public static readonly ApiEndpoint[] Endpoints = Read<ApiEndpoint[]>("api.json");
    public static readonly Dictionary<string, FieldDefinition[]> Fields = Read<Dictionary<string, FieldDefinition[]>>("liveform.json");
    public static readonly Country[] Countries = Read<Country[]>("countries.json").OrderBy(c => c.Name).ToArray();
}
