/*
 * Combines six bound values into one flag. The flag is true when a setting is not default, an
 * enhancement is applied, or the headset or microphone paired to the default profile is missing.
 * It is also true when advanced mode is on and the headset paired to the advanced profile is
 * missing. Converting back is not supported.
 */
namespace DrameNix.Common.Converters;

using DrameNix.Common.Components.Audio;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public class AddAudioProfileMultiConverter : CachedMarkupExtension, IMultiValueConverter
{
    /// <summary>
    /// This handles the case where AudioProfileViewModel.AddButtonIsAllowed is false,
    /// but the setting or enhancement is not default
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Any binding that has not resolved yet gives false, so the indexed casts below never see
        // UnsetValue.
        if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
        {
            return false;
        }

        // The index order is fixed: 0 and 1 are bools, 2 and 3 are device modes, 4 is the advanced
        // flag and 5 is its headset mode. A MultiBinding with another order or type makes these
        // casts throw.
        var settingIsNotDefault = (bool)values[0];
        var enhancementApplied = (bool)values[1];

        var headsetPairedToDefaultProfile = (DeviceUsableMode)values[2];
        var microphonePairedToDefaultProfile = (DeviceUsableMode)values[3];

        var advancedAudioProfilesMode = (bool)values[4];
        var headsetPairedToAdvancedProfile = (DeviceUsableMode)values[5];

        return settingIsNotDefault
            || enhancementApplied
            || headsetPairedToDefaultProfile == DeviceUsableMode.Missing
            || microphonePairedToDefaultProfile == DeviceUsableMode.Missing
            || (advancedAudioProfilesMode
                && headsetPairedToAdvancedProfile == DeviceUsableMode.Missing);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
