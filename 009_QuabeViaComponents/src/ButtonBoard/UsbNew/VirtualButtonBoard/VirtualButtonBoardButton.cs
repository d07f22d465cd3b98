/*
 * Holds the state of one key on the on-screen button board as bindable properties. Sync fills it
 * from a button-box packet: four text lines cut to 8 characters, six brushes mapped from the
 * packet's colour codes, a blink rate and a JSON copy of the packet. Clear resets every value to
 * empty text, Transparent brushes and blink rate 0. Prism's SetProperty raises PropertyChanged
 * only when a value actually changes, so repeated Syncs with the same packet cause no UI updates.
 */
using C9ButtonBoard.Contracts;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Windows.Media;

namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{
    public class VirtualButtonBoardButton : BindableBase, IVirtualButtonBoardButton
    {
        private string _line1Text;
        private string _line2Text;
        private string _line3Text;
        private string _line4Text;
        private Brush _foregroundOn;
        private Brush _foregroundOff;
        private Brush _backgroundOn;
        private Brush _backgroundOff;
        private Brush _borderBrushOn;
        private Brush _borderBrushOff;
        private int _blinkRate;
        private string _itemJson;

        public VirtualButtonBoardButton(int index)
        {
            Index = index;
        }

        /// <summary>
        /// Set once in the constructor; the service numbers its buttons from 1 to 24, and this
        /// value is matched against a stored button's Mapping.PageIndex when a key is pressed.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Changed only by Sync, which copies the packet's rate, and by Clear, which sets 0.
        /// </summary>
        public int BlinkRate
        {
            get { return _blinkRate; }
            private set => SetProperty(ref _blinkRate, value);
        }

        /// <summary>
        /// A plain property with no change notification, so bindings are not told when it changes.
        /// </summary>
        public bool IsCurrentlyKeyDown { get; set; }

        public string Line1Text
        {
            get { return _line1Text; }
            set => SetProperty(ref _line1Text, value);
        }

        public string Line2Text
        {
            get { return _line2Text; }
            set => SetProperty(ref _line2Text, value);
        }

        public string Line3Text
        {
            get { return _line3Text; }
            set => SetProperty(ref _line3Text, value);
        }

        public string Line4Text
        {
            get { return _line4Text; }
            set => SetProperty(ref _line4Text, value);
        }

        public Brush ForegroundOn
        {
            get { return _foregroundOn; }
            set => SetProperty(ref _foregroundOn, value);
        }
        public Brush ForegroundOff
        {
            get { return _foregroundOff; }
            set => SetProperty(ref _foregroundOff, value);
        }

        public Brush BackgroundOn
        {
            get { return _backgroundOn; }
            set => SetProperty(ref _backgroundOn, value);
        }
        public Brush BackgroundOff
        {
            get { return _backgroundOff; }
            set => SetProperty(ref _backgroundOff, value);
        }

        public Brush BorderBrushOn
        {
            get { return _borderBrushOn; }
            set => SetProperty(ref _borderBrushOn, value);
        }
        public Brush BorderBrushOff
        {
            get { return _borderBrushOff; }
            set => SetProperty(ref _borderBrushOff, value);
        }


        /// <summary>
        /// JSON text of the last packet given to Sync, or empty after Clear.
        /// </summary>
        public string ItemJson
        {
            get { return _itemJson; }
            private set { SetProperty(ref _itemJson, value); }
        }

        /// <summary>
        /// Each value goes through its property setter, so only fields that differ from the current
        /// state notify the view.
        /// </summary>
        public void Sync(clo_packet_button_box_t item)
        {
            Line1Text = TakeMaxChars(item.line1_text);
            Line2Text = TakeMaxChars(item.line2_text);
            Line3Text = TakeMaxChars(item.line3_text);
            Line4Text = TakeMaxChars(item.line4_text);

            ForegroundOn = SyncColor(item.text_rgb_on);
            ForegroundOff = SyncColor(item.text_rgb_off);
            BackgroundOn = SyncColor(item.bkg_rgb_on);
            BackgroundOff = SyncColor(item.bkg_rgb_off);
            // Only the "on" border falls back to DarkGray for an unrecognised code; every other
            // colour falls back to Transparent.
            BorderBrushOn = SyncColor(item.border_rgb_on, Brushes.DarkGray);
            BorderBrushOff = SyncColor(item.border_rgb_off);
            BlinkRate = item.blink_rate;
            ItemJson = JsonConvert.SerializeObject(item);
        }
        /// <summary>
        /// Blink rate 0 is one of the values treated as "not blinking".
        /// </summary>
        public void Clear()
        {
            Line1Text = string.Empty;
            Line2Text = string.Empty;
            Line3Text = string.Empty;
            Line4Text = string.Empty;
            ForegroundOn = Brushes.Transparent;
            ForegroundOff = Brushes.Transparent;
            BackgroundOn = Brushes.Transparent;
            BackgroundOff = Brushes.Transparent;
            BorderBrushOn = Brushes.Transparent;
            BorderBrushOff = Brushes.Transparent;
            BlinkRate = 0;
            ItemJson = string.Empty;
        }

        /// <summary>
        /// Null or empty gives an empty string; longer text is cut, e.g. "ABCDEFGHIJ" becomes
        /// "ABCDEFGH", while text of 8 characters or fewer is returned unchanged.
        /// </summary>
        private string TakeMaxChars(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            if (value.Length <= 8)
                return value;
            return value.Substring(0, 8);
        }

        /// <summary>
        /// Compares the code against the Colors constants in order and returns the brush of the
        /// first match, so if two constants shared a value, the earlier check would win.
        /// </summary>
        private Brush SyncColor(ushort from, Brush defaultOverrde = null)
        {
            if (from == Colors.color_black)
                return Brushes.Black;
            if (from == Colors.color_blue)
                return Brushes.DodgerBlue;
            if (from == Colors.color_cyan)
                return Brushes.Cyan;
            if (from == Colors.color_darkGreen)
                return Brushes.DarkGreen;
            if (from == Colors.color_darkRed)
                return Brushes.DarkRed;
            if (from == Colors.color_darkblue)
                return Brushes.DarkBlue;
            if (from == Colors.color_grayscale10)
                return Brushes.DarkGray;
            if (from == Colors.color_green)
                return Brushes.LimeGreen;
            if (from == Colors.color_lightYellow)
                return Brushes.Goldenrod;
            if (from == Colors.color_purple)
                return Brushes.Purple;
            if (from == Colors.color_red)
                return Brushes.Red;
            if (from == Colors.color_white)
                return Brushes.White;
            if (from == Colors.color_yellow)
                return Brushes.DarkGoldenrod;

            if (from == Colors.color_darkAmber)
                return Brushes.DarkGoldenrod;
            if (from == Colors.color_darkAmber_dark)
                return Brushes.Goldenrod;

            // Reached only when no constant matched; the caller's fallback wins over Transparent.
            if (defaultOverrde != null)
                return defaultOverrde;
            return Brushes.Transparent;
        }
    }
}
