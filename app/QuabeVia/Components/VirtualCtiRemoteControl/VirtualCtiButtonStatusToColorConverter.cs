/*
 * Turns a StatusCode into a brush looked up by key in the application resources, so a button's
 * background reflects its call state. Outgoing initiation and connecting show dark green, release
 * and rejection use the negative brush, and away, inbound alerting and active use the positive
 * brush.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrariRia.Dto;
using DrameNix.Common.Converters;
using C9Theme;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class VirtualCtiButtonStatusToColorConverter : CachedMarkupExtension, IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value != null && value is StatusCode)
        {
            switch ((StatusCode)value)
            {
                case StatusCode.CallOutgoingInitiatedResponse:
                case StatusCode.CallOutgoingConnecting1Response:
                    return Application.Current.FindResource(MetroPalette.DarkGreenBrush);
                    
                case StatusCode.CallReleaseInitiatedResponse:
                case StatusCode.CallRejectedResponse:
                    return Application.Current.FindResource(MetroPalette.NegativeBrush);
                   
                case StatusCode.HttpAwayResponse:
                case StatusCode.CallOutgoingInboundAlertingResponse:
                case StatusCode.CallOutgoingActiveResponse:
                    return Application.Current.FindResource(MetroPalette.PositiveBrush);
                    
                // Any other status code gets the transparent brush, so states without a colour
                // leave the button uncoloured.
                default:
                    return Application.Current.FindResource(MetroPalette.TransparentBrush);
            }
        }

        // Null or non-StatusCode input, such as an unset binding, also falls back to transparent.
        return Application.Current.FindResource(MetroPalette.TransparentBrush);
    }

    /// <summary>
    /// Binding.DoNothing leaves the source untouched if the binding ever tries to write back.
    /// </summary>
    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
