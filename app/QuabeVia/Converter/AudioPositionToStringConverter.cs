/*
 * Turns a PositionalAudio value into a readable speaker name. Left, center and right get fixed
 * English labels. Any other enum value, or a value of another type, gives an empty string, and
 * converting back leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(PositionalAudio), typeof(String))]
    class AudioPositionToStringConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            PositionalAudio audioPosition;
            if (value is PositionalAudio audio)
            {
                // use original value and convert
                audioPosition = audio;
            }
            else
            {
                return string.Empty;
            }

            return GetNameOfPosition(audioPosition);
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Labels are hard-coded English strings and do not use the culture argument passed to
        /// Convert.
        /// </summary>
        private string GetNameOfPosition(PositionalAudio position)
        {
            switch (position)
            {
                case PositionalAudio.LeftSpeaker:
                    return "Left Speaker";
                case PositionalAudio.CenterSpeaker:
                    return "Center Speaker";
                case PositionalAudio.RightSpeaker:
                    return "Right Speaker";
                default:
                    return string.Empty;
            }
        }
    }
}
