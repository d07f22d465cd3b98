// Stands in for BooleanInverter, the converter that the groups page (GroupsView.xaml) names under
// DrameNix.Contracts and no part holds: it gives the opposite of a bool.
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Contracts
{
    public class BooleanInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
