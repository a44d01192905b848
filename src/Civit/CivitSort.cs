/*
 * Three sort orders; ToSortString gives each one a display label.
 */
namespace Elnebex.Lib.Civit
{
    public enum CivitSort
    {
        HighestRated,
        MostDownloaded,
        Newest,
    }
}
