/*
 * String helpers that turn null into empty, take the last n characters, join lines into UTF-8
 * bytes and capitalize words.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DrameNix.Common.Extensions
{
	public static class StringExtensions
	{
		public static string DefaultIfNull(this string str)
		{
			return str ?? string.Empty;
		}

		public static string GetLast(this string str, int numberOfCharacters)
		{
			// A count at or above the length returns the whole string, e.g. GetLast("abc", 5) is
			// "abc" and GetLast("abcdef", 3) is "def".
			if (numberOfCharacters >= str.Length)
			{
				return str;
			}

			return str.Substring(str.Length - numberOfCharacters);
		}

		public static byte[] StringArrayToBytes(this IEnumerable<string> lines)
		{
			var stringBuilder = new StringBuilder();

			foreach (var line in lines)
			{
				// AppendLine adds Environment.NewLine after each line, the last one included.
				stringBuilder.AppendLine(line);
			}

			// The byte-order-mark flag affects only GetPreamble, so GetBytes returns no BOM.
			var encoding = new UTF8Encoding(true);

			return encoding.GetBytes(stringBuilder.ToString());
		}
		public static string Capitalize(this string input)
		{
			if (string.IsNullOrWhiteSpace(input)) 
				return String.Empty;
			// Only a preceding space starts a new word, e.g. "hELLO wORLD-x" becomes "Hello
			// World-x".
			var chars = new char[input.Length];
			chars[0] = Char.ToUpperInvariant(input[0]);
			for (var i = 1; i < input.Length; i++)
			{
				if (input[i - 1] == ' ')
					chars[i] = Char.ToUpperInvariant(input[i]);
				else
					chars[i] = Char.ToLowerInvariant(input[i]);
			}
			return new string(chars);
		}
	}
}
