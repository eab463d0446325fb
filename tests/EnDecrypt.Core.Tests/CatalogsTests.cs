/*
 * Checks that Catalogs exposes its data as typed records: an endpoint's method, path and query
 * parameter options, the faceAuth language choices, and country display text.
 */
namespace EnDecrypt.Core.Tests;

public class CatalogsTests
{
    [Fact]
    public void CatalogsReadTheEmbeddedJson()
    {
        var endpoint = Catalogs.Endpoints.Single(e => e.Name == "List submissions");
        Assert.Equal(("GET", "/submissions"), (endpoint.Method, endpoint.Path));
        Assert.Equal("query", endpoint.Parameters[0].Location);
        Assert.Equal(["approved", "rejected", "pending"], endpoint.Parameters[0].Options);
        Assert.Equal(["en", "ko"], Catalogs.Fields["faceAuth"].Single(f => f.Kind == "select").Options);
        // Countries must stay in ordinal name order, so comparing against a sorted copy fails if
        // the list is reordered.
        Assert.Equal(Catalogs.Countries.Select(c => c.Name).Order(StringComparer.Ordinal), Catalogs.Countries.Select(c => c.Name));
        Assert.Equal("Australia (AUS)", Catalogs.Countries[0].ToString());
    }
}
