/*
 * Two converters present a CDT registration status, one as label text and one as a palette brush.
 * Both return Binding.DoNothing for null, unset or non-status values, so the bound text or colour
 * keeps its last value. They treat the statuses differently: the text converter names only Online
 * and Partial, while the brush converter also gives Offline a colour of its own.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DrameNix.Common.Converters;
using C9Theme;
using QuabeVia.Components.Cdt;
using C9CallTypes.CloudDialTone.Contracts.Services;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(CdtRegistrationStatus), typeof(string))]
    public class CdtRegistrationStatusToStringConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any status other than Online or Partial, Offline included, is shown as "None".
            return value == null || value == DependencyProperty.UnsetValue || !(value is CdtRegistrationStatus)
                ? Binding.DoNothing
                : ((CdtRegistrationStatus)(value)) switch
                {
                    CdtRegistrationStatus.Online => "Connected",
                    CdtRegistrationStatus.Partial => "Some Extensions Offline",
                    _ => "None",
                };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    [ValueConversion(typeof(CdtRegistrationStatus), typeof(global::System.Drawing.Brush))]
    public class CdtRegistrationStatusToBrushConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || !(value is CdtRegistrationStatus))
            {
                return Binding.DoNothing;
            }

            // The guard above has already rejected non-status values. So this pattern match always
            // succeeds and serves only to bind status.
            if (value is CdtRegistrationStatus status)
            {
                // Offline maps to red, Partial to the warning brush and Online to the positive
                // brush.
                switch (status)
                {
                    case CdtRegistrationStatus.Offline:
                        {
                            return Application.Current.FindResource(MetroPalette.RedBrush);
                        }

                    case CdtRegistrationStatus.Partial:
                        {
                            return Application.Current.FindResource(MetroPalette.WarningBrush);
                        }

                    case CdtRegistrationStatus.Online:
                        {
                            return Application.Current.FindResource(MetroPalette.PositiveBrush);
                        }
                }
            }

            // Reached only by a status value that the switch does not list, which falls back to
            // the ordinary foreground brush.
            return Application.Current.FindResource(MetroPalette.ForegroundBrush);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
