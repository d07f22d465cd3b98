/*
 * Holds the bindable display state of one key on the on-screen board. Sync copies a device button
 * packet into four text lines, six brushes, a blink rate and a JSON copy of the packet. Clear
 * blanks all of them again. Because every setter goes through SetProperty, the view updates as
 * each field changes.
 */
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Windows.Media;
using C9ButtonBoard.Contracts.USB;
using Colors = C9ButtonBoard.Contracts.USB.Colors;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public class VirtualButtonBoardButton : BindableBase, IVirtualButtonBoardButton
    {
        /// <summary>
        /// The index is set once here. The service numbers its buttons from 1 to 24, and soft-key
        /// presses match this value against the stored mapping's PageIndex.
        /// </summary>
        public VirtualButtonBoardButton(int index)
        {
            Index = index;
        }
        public int Index { get; }
        private int _blinkRate;
        public int BlinkRate { get { return _blinkRate; } private set { SetProperty(ref _blinkRate, value); } }
        /// <summary>
        /// This is a plain property that raises no change notification, unlike the others, so
        /// bindings do not see when it changes.
        /// </summary>
        public bool IsCurrentlyKeyDown { get; set; }
        private string _line1Text;
        public string Line1Text { get { return _line1Text; } set { SetProperty(ref _line1Text, value); } }
        private string _line2Text;
        public string Line2Text { get { return _line2Text; } set { SetProperty(ref _line2Text, value); } }
        private string _line3Text;
        public string Line3Text { get { return _line3Text; } set { SetProperty(ref _line3Text, value); } }
        private string _line4Text;
        public string Line4Text { get { return _line4Text; } set { SetProperty(ref _line4Text, value); } }
        private Brush _foregroundOn;
        public Brush ForegroundOn { get { return _foregroundOn; } set { SetProperty(ref _foregroundOn, value); } }
        private Brush _foregroundOff;
        public Brush ForegroundOff { get { return _foregroundOff; } set { SetProperty(ref _foregroundOff, value); } }
        private Brush _backgroundOn;
        public Brush BackgroundOn { get { return _backgroundOn; } set { SetProperty(ref _backgroundOn, value); } }
        private Brush _backgroundOff;
        public Brush BackgroundOff { get { return _backgroundOff; } set { SetProperty(ref _backgroundOff, value); } }
        private Brush _borderBrushOn;
        public Brush BorderBrushOn { get { return _borderBrushOn; } set { SetProperty(ref _borderBrushOn, value); } }
        private Brush _borderBrushOff;
        public Brush BorderBrushOff { get { return _borderBrushOff; } set { SetProperty(ref _borderBrushOff, value); } }
        /// <summary>
        /// Holds the JSON of the last packet passed to Sync. Clear sets it to an empty string.
        /// </summary>
        private string _itemJson;
        public string ItemJson { get { return _itemJson; } private set { SetProperty(ref _itemJson, value); } }
        /// <summary>
        /// Each text line is cut to eight characters. An unknown border-on colour falls back to
        /// dark gray so the key keeps an outline, while every other unknown colour becomes
        /// transparent.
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
            BorderBrushOn = SyncColor(item.border_rgb_on, Brushes.DarkGray);
            BorderBrushOff = SyncColor(item.border_rgb_off);
            BlinkRate = item.blink_rate;
            ItemJson = JsonConvert.SerializeObject(item);
        }
        /// <summary>
        /// Sets every field to transparent, empty or zero so the key shows nothing. The service
        /// calls this for each key when the window closes.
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
        /// A null or empty value gives an empty string, a value of up to eight characters is
        /// returned unchanged, and a longer one is cut. For example, "ABCDEFGHIJ" becomes
        /// "ABCDEFGH".
        /// </summary>
        private string TakeMaxChars(string value)
        {
            const int MAX_CHARS = 8;
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            if (value.Length <= MAX_CHARS)
            {
                return value;
            }
            return value.Substring(0, MAX_CHARS);
        }
        /// <summary>
        /// Compares the packet colour code with each named constant in turn, and the first match
        /// decides the brush. Some codes share a brush: yellow and dark amber both give
        /// DarkGoldenrod, and light yellow and dark amber dark both give Goldenrod.
        /// </summary>
        private Brush SyncColor(ushort from, Brush defaultOverrde = null)
        {
            if (@from == Colors.color_black) return Brushes.Black;
            if (@from == Colors.color_blue) return Brushes.DodgerBlue;
            if (@from == Colors.color_cyan) return Brushes.Cyan;
            if (@from == Colors.color_darkGreen) return Brushes.DarkGreen;
            if (@from == Colors.color_darkRed) return Brushes.DarkRed;
            if (@from == Colors.color_darkblue) return Brushes.DarkBlue;
            if (@from == Colors.color_grayscale10) return Brushes.DarkGray;
            if (@from == Colors.color_green) return Brushes.LimeGreen;
            if (@from == Colors.color_lightYellow) return Brushes.Goldenrod;
            if (@from == Colors.color_purple) return Brushes.Purple;
            if (@from == Colors.color_red) return Brushes.Red;
            if (@from == Colors.color_white) return Brushes.White;
            if (@from == Colors.color_yellow) return Brushes.DarkGoldenrod;
            if (@from == Colors.color_darkAmber) return Brushes.DarkGoldenrod;
            if (@from == Colors.color_darkAmber_dark) return Brushes.Goldenrod;
            // A code that matches none of the constants gives the caller's default if one was
            // passed, and transparent otherwise.
            if (defaultOverrde != null) return defaultOverrde;
            return Brushes.Transparent;
        }
    }
}
