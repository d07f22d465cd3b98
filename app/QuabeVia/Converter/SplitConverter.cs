/*
 * Reformats a string by splitting it on a delimiter taken from the converter parameter. The first
 * piece is kept as is, and each later piece is wrapped in prefix and postfix characters.
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace QuabeVia.Converter
{
  public class SplitConverter : CachedMarkupExtension, IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The first parameter char is the delimiter, the second is the prefix (default space) and
      // the third is the postfix (default prefix). For example, "a,b,c" with ",()" becomes "a (b)
      // (c)".
      if (value is string v && parameter is string p
           && !string.IsNullOrEmpty(p))
      {
        char c = p.First();
        char prefix = p.Length > 1 ? p[1] : ' ';
        char postfix = p.Length > 2 ? p[2] : prefix;

        var splits = v.Split(c);
        var sb = new StringBuilder();
        var first = true;
        foreach (var split in splits)
        {
          if (first)
          {
            first = false;
            sb.Append(split);
          }
          else
          {
            sb.Append(" ").Append(string.Format("{0}{1}{2}", prefix, split, postfix));
          }
        }
        // This returns the StringBuilder itself, not a string.
        return sb;
      }

      // A non-string value, or a missing or empty parameter, passes through unchanged.
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Binding.DoNothing;
    }
  }
}
