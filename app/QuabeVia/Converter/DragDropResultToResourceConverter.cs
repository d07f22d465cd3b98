/*
 * Chooses the drag and drop feedback icon for a DropResult by looking up a key in application
 * resources. Some results share an icon: Insert and Move both use ArrowRight, and Replace and Swap
 * both use Swap. Null, values of other types and unnamed enum values return Binding.DoNothing, so
 * the target keeps its icon.
 */
namespace QuabeVia.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    using DrameNix.Common.Converters;
    using QuabeVia.Components.Community.Pagination.Adapters;

    [ValueConversion(typeof(DropResult), typeof(object))]
    public class DragDropResultToResourceConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type test also rejects null, so the unboxing cast below cannot fail.
            if (value is DropResult)
            {
                switch ((DropResult)value)
                {
                    case DropResult.Undecided:
                        return Application.Current.FindResource(@"AltArrowRight");
                    case DropResult.Invalid:
                        return Application.Current.FindResource(@"NoEntry");
                    case DropResult.Insert:
                        return Application.Current.FindResource(@"ArrowRight");
                    case DropResult.Move:
                        return Application.Current.FindResource(@"ArrowRight");
                    case DropResult.Replace:
                        return Application.Current.FindResource(@"Swap");
                    case DropResult.Swap:
                        return Application.Current.FindResource(@"Swap");
                    // An integer cast to DropResult that matches no named member lands here and
                    // falls through to DoNothing.
                    default:
                        break;
                }
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Writing back is ignored.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }
}
