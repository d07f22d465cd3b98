/*
 * Shows a RegistrationStatusLevel as display text. Convert first checks that the bound value is
 * that enum, then GetNameOfPosition maps each handled level to a fixed phrase. ConvertBack returns
 * DoNothing, so edits never flow back to the source.
 */
using DrameNix.Common.Converters;
using DrameNix.Common.Events;
using System;
using System.Globalization;
using System.Windows.Data;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(RegistrationStatusLevel), typeof(string))]
    class RegistrationStatusToStringConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RegistrationStatusLevel status;

            // Any other input, including null or unset, produces an empty string rather than
            // DoNothing, which clears the target.
            if (value is RegistrationStatusLevel)
            {
                status = (RegistrationStatusLevel)value;
            }
            else
            {
                return string.Empty;
            }

            return GetNameOfPosition(status);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        private string GetNameOfPosition(RegistrationStatusLevel status)
        {
            switch (status)
            {
                case RegistrationStatusLevel.Failed:
                    return "Failed to Register";
                case RegistrationStatusLevel.Registered:
                    return "Registered";
                case RegistrationStatusLevel.ConflictDetected:
                    // ConflictDetected still counts as registered, and the text reports the divert
                    // conflict alongside it.
                    return "Registered, Divert conflict(s) detected";
                case RegistrationStatusLevel.UnRegistered:
                    return "Unregistered";
                // Levels not listed here, including numbers cast to the enum without a defined
                // member, display as empty.
                default:
                    return string.Empty;
            }
        }
    }
}
