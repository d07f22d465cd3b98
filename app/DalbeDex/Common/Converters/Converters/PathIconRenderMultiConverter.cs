/*
 * Returns the transform for the handset icon: an identity scale for the left handset and a
 * horizontal mirror for the right one. Other targets and an unset binding give null, meaning no
 * transform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    internal class PathIconRenderMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return null;
            }

            var overallDeviceTarget = (AudioDeviceTarget)values[0];
            var isViewOnly = (bool)values[1];
            var callState = (CallUiStates)values[2];
            var holdSelectedDeviceTarget = (AudioDeviceTarget)values[3];
            // Uses the same rule as PathIconItemStatusMultiConverter: the overall target when
            // view-only or online, otherwise the hold-selected one.
            var deviceTarget = isViewOnly || callState == CallUiStates.Online ? overallDeviceTarget : holdSelectedDeviceTarget;

            if (deviceTarget == AudioDeviceTarget.LeftHandset)
            {
                return new ScaleTransform(1f, 1f);
            }

            // A scale of -1 on X mirrors the icon left to right.
            return deviceTarget == AudioDeviceTarget.RightHandset 
                ? new ScaleTransform(-1f, 1f) 
                : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
