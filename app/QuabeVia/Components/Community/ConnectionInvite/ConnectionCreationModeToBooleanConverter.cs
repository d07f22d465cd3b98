/*
 * Turns a ConnectionCreationMode binding value into a boolean that is true for any mode other than
 * the enum's default, and ignores updates that flow back from the target.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class ConnectionCreationModeToBooleanConverter : CachedMarkupExtension, IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ConnectionCreationMode; a null or differently typed value
            // makes this unboxing cast throw.
            ConnectionCreationMode mode = (ConnectionCreationMode) value;
            if (mode != default(ConnectionCreationMode))
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
        #endregion
    }
}
