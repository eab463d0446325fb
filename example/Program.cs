/*
 * Runs the library end to end with one key: a CBC round trip, a GCM face authentication link with
 * its JSON printed indented, a curl command for the first catalog endpoint on the Live base, and
 * three countries.
 */
using EnDecrypt.Core;

const string key = "my-api-key";

var cipher = Crypto.Encrypt("hello, world", key, Algorithm.CBC);
Console.WriteLine($"Encrypted: {cipher}");
Console.WriteLine($"Decrypted: {Crypto.Decrypt(cipher, key, Algorithm.CBC)}");

var link = FaceBuilder.Generate("https://form.idcheck-forms.example/face-auth?pid=P1", "P1", "S-100", key, "en", new() { ["mainColor"] = "#1A2B3C" }, Algorithm.GCM);
Console.WriteLine($"Face Auth link: {link.Url}");

Console.WriteLine(JsonTools.Pretty(link.Json));

var live = Distribution.Bases.First(b => b.Name == "Live").Url;
var endpoint = Catalogs.Endpoints[0];
Console.WriteLine($"{endpoint.Name}: {new ApiRequest(endpoint.Method, live + endpoint.Path, key).Curl}");
foreach (var country in Catalogs.Countries.Take(3)) Console.WriteLine(country);
