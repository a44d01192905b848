/*
 * Counts a product's colours as the comma-separated entries of its colours string: "red,blue"
 * gives 2, and a null product or null string gives 0.
 */
namespace Elnebex.Lib.Teemill;

public static class TeemillExt
{
    public static int GetNumberOfColours(this TeemillProduct? product)
    {
        if (product?.colours == null)
        {
            return 0;
        }
        
        return product.colours.Split(',').Length;
    }
}
