/*
 * Tests loading the store settings from the embedded resource: there are products, a product's
 * colour count matches its comma-separated colours, a null product counts 0, and a missing
 * resource name throws Exception.
 */
using Elnebex.Lib.Teemill;

namespace Elnebex.Lib.Tests;

public class TeemillTests
{
    [Fact]
    public void FromEmbeddedResource_LoadsStoreSettings()
    {
        var conf = TeemillConf.FromEmbeddedResource();

        Assert.NotNull(conf.MaxColours);
        Assert.NotEmpty(conf.Products);
        var product = conf.Products[0];
        Assert.False(string.IsNullOrEmpty(product.item_code));
        Assert.Equal(product.colours.Split(',').Length, product.GetNumberOfColours());
        Assert.Equal(0, ((TeemillProduct?)null).GetNumberOfColours());

        Assert.Throws<Exception>(() => TeemillConf.FromEmbeddedResource("Elnebex.Lib.res.missing.json"));
    }
}
