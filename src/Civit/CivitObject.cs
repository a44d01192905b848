/*
 * Holds a nullable Data value of type T beside an optional OriginalJson string.
 */
using System.Text.Json.Serialization;

namespace Elnebex.Lib.Civit
{
	public class CivitObject<T>
	{
		public string? OriginalJson { get; set; }

		public T? Data { get; set; }
	}
}
