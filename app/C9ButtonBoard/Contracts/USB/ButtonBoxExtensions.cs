/*
 * Word-wraps a label into exactly two lines of at most width characters for a button face. Words
 * are taken in order: each goes on the first line while it fits, and once one does not fit, it and
 * every later word go on the second line. The second line is cut to width at the end, and a single
 * trailing space is trimmed from each line.
 */
using System.Collections.Generic;

namespace C9ButtonBoard.Contracts.USB
{
    public static class ButtonBoxExtensions
    {
        public static IEnumerable<string> ButtonBoxText(this string input, int width)
        {
            // Split() with no arguments splits on any whitespace; runs of spaces produce empty
            // entries, which are skipped below.
            string[] texts = input.Split();
            string line1 = string.Empty;
            string line2 = string.Empty;
            // field counts the characters placed so far, including separating spaces and any part
            // of an overlong first word moved to line2; it decides whether line1 still has room.
            int field = 0;
            foreach (var text in texts)
            {
                if(string.IsNullOrEmpty(text))
                {
                    continue;
                }
                // An overlong first word is cut: "Interconnect" at width 8 gives line1 "Intercon"
                // and line2 "nect", and field becomes 12, so every later word also goes to line2.
                if (field == 0 && text.Length >= width)
                {
                    line1 = text.Substring(0, width);
                    var lineRemainder = text.Substring(width);
                    line2 = lineRemainder.Length > 0 ? lineRemainder + " " : "";
                    field = width + lineRemainder.Length;
                    continue;
                }

                if(field < width && field + text.Length <= width)
                {
                    // A word that exactly fills line1 gets no trailing space: "ABC DEFG" ends with
                    // line1 "ABC DEFG", eight characters.
                    if(line1.Length + text.Length == width)
                    {
                        line1 += text;
                        field += text.Length;
                    }
                    else
                    {
                        line1 = line1 + text + " ";
                        field += text.Length + 1;
                    }
                    continue;
                }

                // "Sales Desk 1" at width 8 puts "Sales" on line1; "Desk" would bring field to 10,
                // so it and "1" go here, giving "Desk 1".
                line2 = line2 + text + " ";
                field += text.Length + 1;
            }

            // The cut comes before trimming, so if the cut leaves a trailing space, that space is
            // still removed below.
            if(line2.Length > width)
            {
                line2 = line2.Substring(0, width);
            }

            if(line1.EndsWith(" "))
            {
                line1 = line1.Substring(0, line1.Length - 1);
            }

            if(line2.EndsWith(" "))
            {
                line2 = line2.Substring(0, line2.Length - 1);
            }

            // The method is an iterator, so none of this runs until the result is enumerated; a
            // null input fails only at that point.
            yield return line1;
            yield return line2;
        }
    }
}
