/*
 * Turns a filter string into a tree of IReflectionFunction objects. Parse trims the text and
 * tries, in order, the ==, !=, .any(...), and(...) and or(...) patterns, and the first pattern
 * that matches wins. The last three hand their inner parts back to Parse, so filters nest to any
 * depth. Blank input returns the accept-all default, and text that matches no pattern throws
 * InvalidDataException carrying that text.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace DrameNix.Common.SocketObjectMonitor
{
	public static class ReflectionFunctionParser
	{
		/// <summary>
		/// Matches name.any(inner), where inner is any printable ASCII that runs up to the final
		/// closing parenthesis.
		/// </summary>
		private static readonly Regex AnyRegex = new Regex(@"^(?i)([a-z0-9]+)\.any\(([ -~]+)\)$");
		/// <summary>
		/// The left operand cannot contain a comma or a space, so the split falls at the first
		/// comma. Example: "and(a==1,or(b==2,c==3))" gives left "a==1" and right "or(b==2,c==3)".
		/// An and/or that contains a comma can only be the right operand.
		/// </summary>
		private static readonly Regex AndRegex = new Regex(@"^(?i)and\(([a-z0-9=!()\.\-_]+),([ -~]+)\)$");
		private static readonly Regex OrRegex = new Regex(@"^(?i)or\(([a-z0-9=!()\.\-_]+),([ -~]+)\)$");
		/// <summary>
		/// Values allow only letters, digits, '-' and '_', and no spaces may surround the operator.
		/// For example, "a == 1" matches neither equality pattern.
		/// </summary>
		private static readonly Regex EqualsRegex = new Regex(@"^(?i)([a-z0-9]+)\=\=([a-z0-9\-_]+)$");
		private static readonly Regex NotEqualsRegex = new Regex(@"^(?i)([a-z0-9]+)\!\=([a-z0-9\-_]+)$");

		public static IReflectionFunction Parse(this string filter)
		{
			// Null, empty or all-whitespace filters give the accept-all default instead of
			// throwing.
			if (string.IsNullOrEmpty(filter) || string.IsNullOrWhiteSpace(filter))
				return ReflectionDefaultFunction.Instance;

			// Trims spaces only, and the patterns are anchored with ^ and $, so a leading tab
			// makes every match fail.
			filter = filter.Trim(' ');

			var resEquals = filter.TryParseEquals();
			if (resEquals != null)
				return resEquals;

			var resNotEquals = filter.TryParseNotEquals();
			if (resNotEquals != null)
				return resNotEquals;

			var resAny = filter.TryParseAny();
			if (resAny != null)
				return resAny;

			var resAnd = filter.TryParseAnd();
			if (resAnd != null)
				return resAnd;

			var resOr = filter.TryParseOr();
			if (resOr != null)
				return resOr;

			throw new InvalidDataException(filter);
		}

		private static IReflectionFunction TryParseEquals(this string filter)
		{
			var match = EqualsRegex.Match(filter);
			// A successful match always has three groups, group 0 plus the two captures.
			if (match.Success && match.Groups.Count == 3)
			{
				var target = match.Groups[1].Value;
				var value = match.Groups[2].Value;
				return new ReflectionEqualsFunction(target, value);
			}
			return null;
		}

		private static IReflectionFunction TryParseNotEquals(this string filter)
		{
			var match = NotEqualsRegex.Match(filter);
			if (match.Success && match.Groups.Count == 3)
			{
				var target = match.Groups[1].Value;
				var value = match.Groups[2].Value;
				return new ReflectionNotEqualsFunction(target, value);
			}
			return null;
		}


		private static IReflectionFunction TryParseAny(this string filter)
		{
			var match = AnyRegex.Match(filter);
			if (match.Success && match.Groups.Count == 3)
			{
				var target = match.Groups[1].Value;
				var value = match.Groups[2].Value;
				// Recursion means a bad inner filter throws InvalidDataException out of the outer
				// Parse.
				var inner = Parse(value);
				return new ReflectionAnyFunction(target, inner);
			}
			return null;
		}

		private static IReflectionFunction TryParseAnd(this string filter)
		{
			var match = AndRegex.Match(filter);
			if (match.Success && match.Groups.Count == 3)
			{
				var leftValue = match.Groups[1].Value;
				var rightValue = match.Groups[2].Value;

				// Both sides are parsed eagerly, and either side failing throws instead of
				// returning null.
				var left = Parse(leftValue);
				var right = Parse(rightValue);
				return new ReflectionAndFunction(left, right);
			}
			return null;
		}


		private static IReflectionFunction TryParseOr(this string filter)
		{
			var match = OrRegex.Match(filter);
			if (match.Success && match.Groups.Count == 3)
			{
				var leftValue = match.Groups[1].Value;
				var rightValue = match.Groups[2].Value;

				var left = Parse(leftValue);
				var right = Parse(rightValue);
				return new ReflectionOrFunction(left, right);
			}
			return null;
		}
	}
}
