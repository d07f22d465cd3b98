/*
 * Wraps a label into exactly two display lines, each at most a given width, word by word.
 * ButtonBox.GetButton places the two lines on lines two and three of a button.
 */
namespace C9ButtonBoard.Contracts
{
    using System.Collections.Generic;

    /// <summary>
    /// Extension functions for Button Box device
    /// </summary>
    public static class ButtonBoxExtensions
    {
        /// <summary>
        /// Button box extension presents strings on 8 char, 3 line device
        /// </summary>
        /// <param name="width">chars per line</param>
        /// <returns>iterator of string</returns>
        public static IEnumerable<string> ButtonBoxText(this string input, int width)
        {
            // Split with no separators breaks on any whitespace, so runs of spaces give empty
            // tokens, which the loop skips.
            var strings = input.Split();
            var line1 = string.Empty;
            var line2 = string.Empty;
            var currentLength = 0;

            foreach (var s in strings)
            {
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }
                // A first word as long as the width, or longer, fills line one by itself, and
                // whatever is left of it starts line two.
                if (currentLength == 0 && s.Length >= width)
                {
                    line1 = s.Substring(0, width);
                    var rem = s.Substring(width);
                    line2 = rem.Length > 0 ? rem + " " : "";
                    currentLength = width + rem.Length;
                    continue;
                }
                // currentLength keeps counting past the width, so once one word spills to line
                // two, every later word goes there too. Example, width 8, "ALPHA BETA GAMMA": line
                // one becomes "ALPHA ", then line two "BETA GAMMA " is cut to "BETA GAM".
                if (currentLength < width && currentLength + s.Length <= width)
                {
                    // A word that exactly fills line one gets no trailing space.
                    if (line1.Length + s.Length == width)
                    {
                        line1 += s;
                        currentLength += s.Length;
                    }
                    else
                    {
                        line1 += s + " ";
                        currentLength += s.Length + 1;
                    }
                    continue;
                }
                line2 += s + " ";
                currentLength += s.Length + 1;
            }

            //tidy up lines
            if (line2.Length > width)
            {
                line2 = line2.Substring(0, width);
            }
            if (line1.EndsWith(" "))
            {
                line1 = line1.Substring(0, line1.Length - 1);
            }
            if (line2.EndsWith(" "))
            {
                line2 = line2.Substring(0, line2.Length - 1);
            }
            yield return line1;
            yield return line2;
        }
    }

}
