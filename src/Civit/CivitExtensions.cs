/*
 * Maps a CivitSort value to its display label; values other than HighestRated, MostDownloaded and
 * Newest throw ArgumentOutOfRangeException.
 */
using System;

namespace Elnebex.Lib.Civit
{
    public static class CivitExtensions
    {
        /// <summary>
        /// The pretty name for a sort.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static string ToSortString(this CivitSort sort)
		{
			switch (sort)
			{
				case CivitSort.HighestRated:
                    return "Highest Rated";
				case CivitSort.MostDownloaded:
                    return "Most Downloaded";
				case CivitSort.Newest:
                    return "Newest";
				// Catches integer values cast to CivitSort that match none of the three named
				// cases, such as later enum additions.
				default:
					throw new ArgumentOutOfRangeException(nameof(sort), sort, null);
			}
		}
    }
}
