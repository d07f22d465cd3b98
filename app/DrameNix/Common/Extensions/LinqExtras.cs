/*
 * True when every item of b is found in a; an empty b gives true, and duplicates do not matter.
 */
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Extensions
{
	public static class LinqExtras
	{
		public static bool ContainsAllItems<T>(this IEnumerable<T> a, IEnumerable<T> b, IEqualityComparer<T> equalityComparer = null)
		{
			return !b.Except(a, equalityComparer).Any();
		}
	}
}
