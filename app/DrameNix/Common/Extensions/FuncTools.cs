/*
 * Map is a named wrapper over Select; Curry turns a two-argument function into nested one-argument
 * functions, e.g. add.Curry()(2)(3) calls add(2, 3).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Extensions
{
	public static class FuncTools
	{
		public static IEnumerable<TFunc> Map<TItem, TFunc>(this IEnumerable<TItem> enumerable, Func<TItem, TFunc> func)
		{
			return enumerable.Select(func);
		}

		public static Func<TA, Func<TB, TResult>> Curry<TA, TB, TResult>(this Func<TA, TB, TResult> f)
		{
			return a => b => f(a, b);
		}
	}
}
