/*
 * Collects the fixed tables and codes used on the CloudHub side for the device: the key layout,
 * the LED look for each connection and function state, colour and intensity values, and enums for
 * colours, icons, components, command codes, statuses and the bootloader. The tables chain
 * together: CloudHubLeds and CloudHubFunctionLeds name members of Color and Intensity, and Colors
 * and Intensities turn those members into uint values. Two extension methods translate command
 * codes between the main and LCD numbering by their shared numeric value. All state is static and
 * built by field initializers before first use, so nothing has to be called first.
 */
using C9CloudHub.Contracts.Packets;
using DrameNix.Common.FunctionKeys;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Contracts
{
	/// <summary>
	/// Static so that its extension methods can live here; the tables are public static fields
	/// without readonly (LedIntensityValues aside), so a change made through any of them is seen by
	/// every reader for the life of the process.
	/// </summary>
	public static class CloudHubSettings
	{
		#region New variables from cloudhub standard ---> From legacy
		public const int BlinkCycle = 75;
		public const int BlinkRate = 3;
		public const int HoldRecallBlinkRate = 4;
		// Field lengths of a button packet (ButtonUsbPacket), named as the button caches read them.
		public const int DoubleLiningLength = Constants.BUTTON_LABEL_MAX_CHARS;
		public const int DetailLength = Constants.BUTTON_DETAILS_MAX_CHARS;
		public const int InfoLeftLength = Constants.BUTTON_LEFT_INFO_MAX_CHARS;
		public const int InfoRightTextLength = Constants.BUTTON_RIGHT_INFO_MAX_CHARS;
		public const int InfoLeftIconLength = Constants.BUTTON_LEFT_MAX_ICONS;
		public const int InfoRightIconLength = Constants.BUTTON_RIGHT_MAX_ICONS;
		// Named as the intercom and TV-audio button caches read them: the fully opaque left info
		// that the other caches write as 255, and the button packet header (COMPONENT_BUTTON, 1).
		public const byte OpacityOpaque = 255;
		public enum IntercomHeaders { Button = DeviceComponent.COMPONENT_BUTTON }
		public enum TvAudioHeaders { Button = DeviceComponent.COMPONENT_BUTTON }

		#region Convertions
		static void ConvertColors()
		{
		}
		#endregion

		#region Helpers to convert LCD command codes
		/// <summary>
		/// Maps a main command code to the LCD code with the same number, or returns null when the
		/// LCD enum has no member of that number. Examples: KeepAlive (0x3B) gives P2_KEEP_ALIVE,
		/// PowerOff (0x00) gives P2_PWR_OFF, and MicLedOn (0x2E) gives null. The match is by number
		/// alone, so ResetCodecLhs (0x04) comes back as P2_SET_BACKLIGHT_FULL, and 0x04 to 0x08 all
		/// become backlight commands.
		/// </summary>
		public static RegistrationCommandCodesLcd? GetRegistrationCommandCodesForLcd(this RegistrationCommandCodes cmdc)
		{
			// Enum.IsDefined requires a value of the enum's underlying type (int here) or of that
			// enum itself, and throws for a value of another enum type, hence the cast; any number
			// that no single member carries yields null.
			if (Enum.IsDefined(typeof(RegistrationCommandCodesLcd), (int)cmdc))
				return (RegistrationCommandCodesLcd)cmdc;
			else return null;
		}

		/// <summary>
		/// The reverse cast does no check, and each LCD code keeps its number:
		/// P2_SET_BACKLIGHT_FULL (0x04) becomes ResetCodecLhs, and P2_WDT_SERVICE_DISABLE (0x46)
		/// becomes a value that no RegistrationCommandCodes member names. A round trip from LCD to
		/// main and back always returns the starting number, because the forward method accepts
		/// every number the LCD enum defines.
		/// </summary>
		public static RegistrationCommandCodes GetRegistrationCommandCodesForLcd(this RegistrationCommandCodesLcd cmdc)
		{
			return (RegistrationCommandCodes)cmdc;
		}

		/// <summary>
		/// Read-only property returning MicLedOn (0x2E); the LCD enum has no member with that
		/// number, so passing it to GetRegistrationCommandCodesForLcd yields null.
		/// </summary>
		public static RegistrationCommandCodes MicOnLed => RegistrationCommandCodes.MicLedOn;
		#endregion

		#region Buttons and leds
		/// <summary>
		/// Key layout with 61 entries: 32 line buttons, 6 context keys, 12 dialpad keys, 3 group
		/// keys, 3 handset keys, and one each for settings, volume down, volume up, hold and
		/// release. In every entry the fourth argument is the third plus 128; line button 2 writes
		/// it out as 188 (60 + 128). The third arguments are 61 distinct values from 1 to 79, all
		/// below 128, so adding 128 sets only bit 7 and never lands on another entry's third
		/// argument.
		/// </summary>
		public static List<CloudHubButton> CloudHubButtons = new List<CloudHubButton>()
		{
			new CloudHubButton(ButtonType.Button, 0, 53, 53 + 128),
			new CloudHubButton(ButtonType.Button, 1, 58, 58 + 128),
			new CloudHubButton(ButtonType.Button, 2, 60, 188),
			new CloudHubButton(ButtonType.Button, 3, 38, 38 + 128),
			new CloudHubButton(ButtonType.Button, 4, 47, 47 + 128),
			new CloudHubButton(ButtonType.Button, 5, 46, 46 + 128),
			new CloudHubButton(ButtonType.Button, 6, 45, 45 + 128),
			new CloudHubButton(ButtonType.Button, 7, 55, 55 + 128),
			new CloudHubButton(ButtonType.Button, 8, 54, 54 + 128),
			new CloudHubButton(ButtonType.Button, 9, 44, 44 + 128),
			new CloudHubButton(ButtonType.Button, 10, 43, 43 + 128),
			new CloudHubButton(ButtonType.Button, 11, 42, 42 + 128),
			new CloudHubButton(ButtonType.Button, 12, 41, 41 + 128),
			new CloudHubButton(ButtonType.Button, 13, 27, 27 + 128),
			new CloudHubButton(ButtonType.Button, 14, 26, 26 + 128),
			new CloudHubButton(ButtonType.Button, 15, 25, 25 + 128),
			new CloudHubButton(ButtonType.Button, 16, 35, 35 + 128),
			new CloudHubButton(ButtonType.Button, 17, 34, 34 + 128),
			new CloudHubButton(ButtonType.Button, 18, 24, 24 + 128),
			new CloudHubButton(ButtonType.Button, 19, 23, 23 + 128),
			new CloudHubButton(ButtonType.Button, 20, 22, 22 + 128),
			new CloudHubButton(ButtonType.Button, 21, 21, 21 + 128),
			new CloudHubButton(ButtonType.Button, 22, 9, 9 + 128),
			new CloudHubButton(ButtonType.Button, 23, 7, 7 + 128),
			new CloudHubButton(ButtonType.Button, 24, 6, 6 + 128),
			new CloudHubButton(ButtonType.Button, 25, 5, 5 + 128),
			new CloudHubButton(ButtonType.Button, 26, 15, 15 + 128),
			new CloudHubButton(ButtonType.Button, 27, 14, 14 + 128),
			new CloudHubButton(ButtonType.Button, 28, 4, 4 + 128),
			new CloudHubButton(ButtonType.Button, 29, 3, 3 + 128),
			new CloudHubButton(ButtonType.Button, 30, 2, 2 + 128),
			new CloudHubButton(ButtonType.Button, 31, 1, 1 + 128),
			new CloudHubButton(ButtonType.Context, 0, 36, 36 + 128),
			new CloudHubButton(ButtonType.Context, 1, 78, 78 + 128),
			new CloudHubButton(ButtonType.Context, 2, 33, 33 + 128),
			new CloudHubButton(ButtonType.Context, 3, 13, 13 + 128),
			new CloudHubButton(ButtonType.Context, 4, 63, 63 + 128),
			new CloudHubButton(ButtonType.Context, 5, 62, 62 + 128),
			new CloudHubButton(ButtonType.Dialpad, 0, 8, 8 + 128),
			new CloudHubButton(ButtonType.Dialpad, 1, 12, 12 + 128),
			new CloudHubButton(ButtonType.Dialpad, 2,  50, 50 + 128),
			new CloudHubButton(ButtonType.Dialpad, 3, 66, 66 + 128),
			new CloudHubButton(ButtonType.Dialpad, 4, 69, 69 + 128),
			new CloudHubButton(ButtonType.Dialpad, 5,  79, 79 + 128),
			new CloudHubButton(ButtonType.Dialpad, 6, 77, 77 + 128),
			new CloudHubButton(ButtonType.Dialpad, 7, 76, 76 + 128),
			new CloudHubButton(ButtonType.Dialpad, 8,  75, 75 + 128),
			new CloudHubButton(ButtonType.Dialpad, 9, 65, 65 + 128),
			new CloudHubButton(ButtonType.Dialpad, 10, 64, 64 + 128),
			new CloudHubButton(ButtonType.Dialpad, 11,  74, 74 + 128),
			new CloudHubButton(ButtonType.Settings, 0,  73, 73 + 128),
			new CloudHubButton(ButtonType.VolumeDown, 0, 72, 72 + 128),
			new CloudHubButton(ButtonType.VolumeUp, 0, 71, 71 + 128),
			new CloudHubButton(ButtonType.Group, 0,  57, 57 + 128),
			new CloudHubButton(ButtonType.Group, 1, 17, 17 + 128),
			new CloudHubButton(ButtonType.Group, 2, 37, 37 + 128),
			new CloudHubButton(ButtonType.Handset, 0,  56, 56 + 128),
			new CloudHubButton(ButtonType.Handset, 1, 16, 16 + 128),
			new CloudHubButton(ButtonType.Handset, 2, 31, 31 + 128),
			new CloudHubButton(ButtonType.Hold, 0, 51, 51 + 128),
			new CloudHubButton(ButtonType.Release, 0, 11, 11 + 128),
		};

		/// <summary>
		/// Look for each connection state, given as one colour, two colours, or two colours plus an
		/// Intensity; keys can share a look, as IHold and XHold both use AmberBackgroundColor.
		/// Every Color named here has an entry in Colors. Reading an unmapped key through the
		/// indexer throws KeyNotFoundException, while TryGetValue returns false.
		/// </summary>
		public static Dictionary<ConnectionStateKey, CloudHubLed> CloudHubLeds = new Dictionary<ConnectionStateKey, CloudHubLed>
		{
			{
                ConnectionStateKey.Offline, new CloudHubLed(
					Color.BLACK)},
			{
                ConnectionStateKey.Idle, new CloudHubLed(
					Color.WHITE)},
			{
				ConnectionStateKey.AllBusy, new CloudHubLed(
					Color.DarkGreenBackgroundColor, Color.GreenBackgroundColor, Intensity.High)},
			{
				ConnectionStateKey.IBusy, new CloudHubLed(
					Color.GREEN)},
			{
				ConnectionStateKey.IHold, new CloudHubLed(
					Color.AmberBackgroundColor)},
			{
				ConnectionStateKey.Ring, new CloudHubLed(
					Color.RedBackgroundColor, Color.WHITE, Intensity.Low)},
			{
				ConnectionStateKey.Rung, new CloudHubLed(
					Color.GreenBackgroundColor, Color.WHITE, Intensity.High)},
			{
				ConnectionStateKey.UBusy, new CloudHubLed(
					Color.DarkGreenBackgroundColor, Color.WHITE)},
			{
				ConnectionStateKey.Busy, new CloudHubLed(
					Color.RED, Color.RED)},
			{
				ConnectionStateKey.UHold, new CloudHubLed(
					Color.BrownBackgroundColor)},
			{
				ConnectionStateKey.XHold, new CloudHubLed(
					Color.AmberBackgroundColor)},
            {
                ConnectionStateKey.Highlighted, new CloudHubLed(
					Color.GREEN, Color.WHITE, Intensity.High)},
			// No part gives the release key or a muted line a colour; these two are this build's
			// own, so that their lookups find an entry.
			{
				ConnectionStateKey.Release, new CloudHubLed(
					Color.RED)},
			{
				ConnectionStateKey.Mute, new CloudHubLed(
					Color.RED)}
		};

		/// <summary>
		/// Only four function states are mapped. Ptt reuses the colour pair and High
		/// intensity of AllBusy above.
		/// </summary>
		public static Dictionary<FunctionState, CloudHubLed> CloudHubFunctionLeds = new Dictionary<FunctionState, CloudHubLed>
		{
			{
                FunctionState.Off, new CloudHubLed(
					Color.BLACK)},
			{
                FunctionState.On, new CloudHubLed(
					Color.WHITE, Color.WHITE, Intensity.High)},
			{
                FunctionState.Preselect, new CloudHubLed(
					Color.WHITE, Color.BLACK, Intensity.High)},
			{
                FunctionState.Ptt, new CloudHubLed(
					Color.DarkGreenBackgroundColor, Color.GreenBackgroundColor, Intensity.High)}
		};

		/// <summary>
		/// Numeric value for each Color member, packed as 0xRRGGBB: RED is 16711680 (0xFF0000),
		/// BLUE is 255 and WHITE is 16777215 (0xFFFFFF). Entries go in through the collection
		/// initializer's Add, so listing a member twice throws ArgumentException during static
		/// initialization, and access to the class's static fields then throws
		/// TypeInitializationException. A few values, such as BackgroundColor and
		/// NotifyRedFadeMidColor, exceed 0xFFFFFF and so also have bits in the top byte. Color.MAX
		/// has no entry, so the indexer throws KeyNotFoundException for it.
		/// </summary>
		public static Dictionary<CloudHubSettings.Color, uint> Colors = new Dictionary<CloudHubSettings.Color, uint>()
		{
			{ Color.OfflineBackgroundColor,790808},
			{ Color.OfflineForegroundColor,2243675},
			{ Color.OfflineBorderColor,1845052},
			{ Color.IdleBackgroundColor,1845052},
			{ Color.IdleBorderColor,1845052},
			{ Color.GreenBackgroundColor,627022},
			{ Color.GreenBorderColor,1879397},
			{ Color.DarkGreenBackgroundColor,16930},
			{ Color.DarkGreenBorderColor,23599},
			{ Color.RedBackgroundColor,15744565},
			{ Color.RedBorderColor,16735581},
			{ Color.DarkRedBackgroundColor,10496042},
			{ Color.DarkRedBorderColor,13450300},
			{ Color.DarkAmberBackgroundColor,9126656},
			{ Color.DarkAmberBorderColor,12409344},
			{ Color.DarkAmberFlashFadeColor,12871184},
			{ Color.AmberBackgroundColor,15110669},
			{ Color.AmberBorderColor,16765786},
			{ Color.BrownBackgroundColor,7950867},
			{ Color.BrownBorderColor,9593367},
			{ Color.GreenDividerColor,419383},
			{ Color.CallWellBackgroundColor,395019},
			{ Color.CallWellEnabledColor,2771568},
			{ Color.CallWellDisabledColor,1845052},
			{ Color.GlowColor,65280},
			{ Color.GreenFlashFadeColor,1769242},
			{ Color.DarkRedFlashFadeColor,15160918},
			{ Color.RedFlashFadeColor,16734287},
			{ Color.AmberFlashFadeColor,16755750},
			{ Color.BrownFlashFadeColor,9661485},
			{ Color.NotifyRedFadeEndColor,16711680},
			{ Color.NotifyRedFadeMidColor,872349696},
			{ Color.NotifyRedColor,16711680},
			{ Color.DarkGreenFlashFadeColor,1727548},
			{ Color.BackgroundColor,4278980888},
			{ Color.ButtonBackgroundColor,4280035132},
			{ Color.ForegroundColor,16777215},
			{ Color.SelectionBackgroundColor,2570068},
			{ Color.RedColor,15865666},
			{ Color.BorderColor,4682944},
			{ Color.ToggledBackgroundColor,4682944},
			{ Color.HoverBackgroundColor,2241882},
			{ Color.PositiveColor,5101669},
			{ Color.PbxGreenColor,5538357},
			{ Color.NegativeColor,15865666},
			{ Color.WarningColor,9340955},
			{ Color.PbxRedColor,12582912},
			{ Color.GrayColor,7435384},
			{ Color.DeepToggledBackgroundColor,1383982},
			{ Color.BlackColor,0},
			{ Color.InactiveColor,4737873},
			{ Color.BannerSuccess,5036388},
			{ Color.BannerWarning,16756992},
			{ Color.BannerError,15865666},
			{ Color.BannerSuccessHalo,3045185},
			{ Color.BannerWarningHalo,8872719},
			{ Color.BannerErrorHalo,8459779},
			// The banner (018) names its colours apart; the older banner (037) gives them: black fill,
			// white text, and per level the halo as the icon's blink and the level colour as border.
			{ Color.BannerFill,0},
			{ Color.BannerText,16777215},
			{ Color.InfoBlink,3045185},
			{ Color.InfoBorder,5036388},
			{ Color.WarningBlink,8872719},
			{ Color.WarningBorder,16756992},
			{ Color.ErrorBlink,8459779},
			{ Color.ErrorBorder,15865666},
			{ Color.WHITE,16777215},
			{ Color.SILVER,12632256},
			{ Color.GRAY,8421504},
			{ Color.BLACK,0},
			{ Color.RED,16711680},
			{ Color.MAROON,8388608},
			{ Color.YELLOW,16776960},
			{ Color.OLIVE,8421376},
			{ Color.LIME,65280},
			{ Color.GREEN,32768},
			{ Color.CYAN,65535},
            { Color.AQUA,65535},
			{ Color.TEAL,32896},
			{ Color.BLUE,255},
			{ Color.NAVY,128},
			{ Color.MAGENTA,16711935},
			{ Color.PURPLE,8388736},
			{ Color.ORANGE,16753920},
			// The names the CloudHub elements (018) use, which no part gives a value: these values are this
			// build's. A standard colour name has its standard value.
			{ Color.Crimson,0xDC143C},
			{ Color.DarkBlue,0x00008B},
			{ Color.DARK_BLUE,0x00008B},
			{ Color.DarkGray,0xA9A9A9},
			{ Color.DarkGrey,0xA9A9A9},
			{ Color.DarkOrange,0xFF8C00},
			{ Color.DarkRed,0x8B0000},
			{ Color.DodgerBlue,0x1E90FF},
			{ Color.grey,0x808080},
			{ Color.Lavender,0xE6E6FA},
			{ Color.LIGHT_BLUE,0xADD8E6},
			{ Color.LightBlue,0xADD8E6},
			{ Color.LightCyan,0xE0FFFF},
			{ Color.LightGreen,0x90EE90},
			{ Color.LtGreen,0x90EE90},
			{ Color.LightGrey,0xD3D3D3},
			{ Color.LightGrayComplimentary,0xD3D3D3},
			{ Color.LightYellow,0xFFFFE0},
			{ Color.Mangenta,0xFF00FF},
			{ Color.Pink,0xFFC0CB},
			{ Color.Tomato,0xFF6347},
			{ Color.Turquoise,0x40E0D0},
			// A state that the entries above colour has that state's colour: idle and offline theirs, ringing
			// and ring red, a critical ring dark red, hold amber, a second hold brown (the LEDs' UHold), in use
			// and calling green (IBusy, Rung), remote active and connected muted dark green (UBusy); a
			// *Lighten or border name the border, a blink the flash fade; disabled the call well's disabled
			// colour, and the text of a login or unknown state the foreground.
			{ Color.idle,1845052},
			{ Color.idleLighten,1845052},
			{ Color.Idle_Background,1845052},
			{ Color.Idle_Border,1845052},
			{ Color.offline,790808},
			{ Color.ringing,15744565},
			{ Color.ringingLighten,16735581},
			{ Color.Ring_Background,15744565},
			{ Color.Ring_Border,16735581},
			{ Color.Ring_Blink,16734287},
			{ Color.CriticalRing_Background,10496042},
			{ Color.CriticalRing_Border,13450300},
			{ Color.CriticalRing_Blink,15160918},
			{ Color.Hold_Background,15110669},
			{ Color.Hold_Border,16765786},
			{ Color.HoldRecall_Blink,16755750},
			{ Color.Hold2_Background,7950867},
			{ Color.Hold2_Border,9593367},
			{ Color.Hold2Recall_Blink,9661485},
			{ Color.InUse_Background,627022},
			{ Color.InUse_Border,1879397},
			{ Color.InUse_Blink,1769242},
			{ Color.calling,627022},
			{ Color.callingDan,1879397},
			{ Color.RemoteActive_Background,16930},
			{ Color.RemoteActive_Border,23599},
			{ Color.RemoteActive_Blink,1727548},
			{ Color.connectedMuted,16930},
			{ Color.connectedMutedLighten,23599},
			{ Color.Disabled,1845052},
			{ Color.LoginLogout,16777215},
			{ Color.unknown,16777215},
			// Any other name the value of the hue it names: bright, blinking, strobing, vivid or text the
			// hue itself; dark or half the hue at half; dim or very dark at a quarter; light, fade or grey
			// light halfway to white, very fade three quarters; empty, hidden, pure black and transparent
			// nothing lit (black).
			{ Color.BlinkingBlue,0x0000FF},
			{ Color.BlinkingOrange,0xFFA500},
			{ Color.BlinkingRed,0xFF0000},
			{ Color.BlinkingTealPriority,0x008080},
			{ Color.BlinkingTealSolid,0x008080},
			{ Color.BlinkingYellow,0xFFFF00},
			{ Color.BoxOnGreen,0x008000},
			{ Color.BrightBlue,0x0000FF},
			{ Color.BrightGray,0x808080},
			{ Color.BrightMangenta,0xFF00FF},
			{ Color.BrightOrange,0xFFA500},
			{ Color.BrightPurple,0x800080},
			{ Color.BrightRed,0xFF0000},
			{ Color.BrightTeal,0x008080},
			{ Color.BrightTurquoise,0x40E0D0},
			{ Color.BrightWhite,0xFFFFFF},
			{ Color.ConvergenceBlue,0x0000FF},
			{ Color.greenBlink,0x008000},
			{ Color.greySmoke,0x808080},
			{ Color.IntercomYellow,0xFFFF00},
			{ Color.OffBlue,0x0000FF},
			{ Color.orangeBlink,0xFFA500},
			{ Color.PriorityYellow,0xFFFF00},
			{ Color.purpleBlink,0x800080},
			{ Color.ReadyRed,0xFF0000},
			{ Color.Red01,0xFF0000},
			{ Color.StrobingBlue,0x0000FF},
			{ Color.StrobingCyan,0x00FFFF},
			{ Color.StrobingDarkRed,0x8B0000},
			{ Color.StrobingOrange,0xFFA500},
			{ Color.StrobingRed,0xFF0000},
			{ Color.StrobingYellow,0xFFFF00},
			{ Color.TealBright,0x008080},
			{ Color.TextRed,0xFF0000},
			{ Color.TextWhite,0xFFFFFF},
			{ Color.UsbOrange,0xFFA500},
			{ Color.VividRed,0xFF0000},
			{ Color.Yellow01,0xFFFF00},
			{ Color.yellowBlink,0xFFFF00},
			{ Color.Vermillion08,0xE34234},
			{ Color.DarkCrimson,0x6E0A1E},
			{ Color.DarkPurple,0x400040},
			{ Color.DarkTeal,0x004040},
			{ Color.DarkYellow,0x808000},
			{ Color.HalfRed,0x800000},
			{ Color.Halfwhite,0x808080},
			{ Color.DimBlue,0x000040},
			{ Color.DimCyan,0x004040},
			{ Color.DimRed,0x400000},
			{ Color.DimYellow,0x404000},
			{ Color.VeryDarkGray,0x404040},
			{ Color.FadeGreen,0x80BF80},
			{ Color.FadeMangenta,0xFF80FF},
			{ Color.FadeOrange,0xFFD280},
			{ Color.FadeRed,0xFF8080},
			{ Color.FadeTurquoise,0xA0F0E8},
			{ Color.FadeYellow,0xFFFF80},
			{ Color.greyLight1,0xBFBFBF},
			{ Color.LightOrange,0xFFD280},
			{ Color.LightRed,0xFF8080},
			{ Color.LightTeal,0x80C0C0},
			{ Color.VeryFadeYellow,0xFFFFC0},
			{ Color.Empty,0x000000},
			{ Color.HiddenColour,0x000000},
			{ Color.PureBlack,0x000000},
			{ Color.transparent,0x000000}
		};

		/// <summary>
		/// Each intensity is a uint whose bits lie only in the top byte: Low is 0x07000000, Medium
		/// 0x10000000 and High 0x1F000000, equal to LedIntensityValues[7], [16] and [31]. The low
		/// 24 bits, which a 0xRRGGBB value from Colors uses, are zero.
		/// </summary>
		public static Dictionary<Intensity, uint> Intensities = new Dictionary<Intensity, uint>()
		{
			{ Intensity.None, 0 },
			{ Intensity.Low, 117440512 },
			{ Intensity.Medium, 268435456 },
			{ Intensity.High, 520093696 },
		};

		/// <summary>
		/// Thirty-two steps in which entry n is n shifted left by 24 bits, running from 0 up to
		/// entry 31 at 0x1F000000, so the top three bits of the word stay clear in every entry.
		/// </summary>
		public static readonly int[] LedIntensityValues = { 0x00000000, 0x01000000, 0x02000000, 0x03000000,0x04000000, 0x05000000, 0x06000000, 0x07000000,
															0x08000000, 0x09000000, 0x0A000000, 0x0B000000,0x0C000000, 0x0D000000, 0x0E000000, 0x0F000000,
															0x10000000, 0x11000000, 0x12000000, 0x13000000, 0x14000000, 0x15000000, 0x16000000, 0x17000000,
															0x18000000, 0x19000000, 0x1A000000, 0x1B000000, 0x1C000000, 0x1D000000, 0x1E000000, 0x1F000000 };
		#endregion
		#endregion

		/// <summary>
		/// Members take implicit values from 0 in listing order, so inserting one renumbers every
		/// member after it; Colors and the LED tables key by member rather than by number, so their
		/// lookups are unaffected.
		/// </summary>
		public enum Color
		{
			// DARK COLOURS
			OfflineBackgroundColor,
			OfflineForegroundColor,
			OfflineBorderColor,

			IdleBackgroundColor,
			IdleBorderColor,

			GreenBackgroundColor,
			GreenBorderColor,

			DarkGreenBackgroundColor,
			DarkGreenBorderColor,

			RedBackgroundColor,
			RedBorderColor,

			DarkRedBackgroundColor,
			DarkRedBorderColor,

			DarkAmberBackgroundColor,
			DarkAmberBorderColor,
			DarkAmberFlashFadeColor,

			AmberBackgroundColor,
			AmberBorderColor,

			BrownBackgroundColor,
			BrownBorderColor,

			GreenDividerColor,

			CallWellBackgroundColor,
			CallWellEnabledColor,
			CallWellDisabledColor,

			GlowColor,
			GreenFlashFadeColor,
			DarkRedFlashFadeColor,
			RedFlashFadeColor,
			AmberFlashFadeColor,
			BrownFlashFadeColor,

			NotifyRedFadeEndColor,
			NotifyRedFadeMidColor,
			NotifyRedColor,
			DarkGreenFlashFadeColor,

			// new v8/v11
			BackgroundColor,
			ButtonBackgroundColor,
			ForegroundColor,
			SelectionBackgroundColor,
			RedColor,
			BorderColor,
			ToggledBackgroundColor,
			HoverBackgroundColor,
			PositiveColor,
			PbxGreenColor,
			NegativeColor,
			WarningColor,
			PbxRedColor,
			GrayColor,
			DeepToggledBackgroundColor,

			/// <summary>
			/// BlackColor, BLACK, BannerFill, Empty, HiddenColour, PureBlack and transparent are
			/// separate members that all map to 0 in Colors, so a lookup from a value back to a
			/// Color cannot tell them apart.
			/// </summary>
			BlackColor,

			InactiveColor,

			BannerSuccess,
			BannerWarning,
			BannerError,
			BannerSuccessHalo,
			BannerWarningHalo,
			BannerErrorHalo,

            /// <summary>
            /// The standard colour names start here; CYAN and AQUA are separate members that Colors
            /// gives the same value, 65535.
            /// </summary>
            WHITE,
            SILVER,
            GRAY,
            BLACK,
            RED,
            MAROON,
            YELLOW,
            OLIVE,
            LIME,
            GREEN,
            CYAN,
            AQUA,
            TEAL,
            BLUE,
            NAVY,
            MAGENTA,
            PURPLE,
            ORANGE,
            /// <summary>
            /// MAX is not the last member: the names listed after it take the values after MAX, so
            /// MAX does not equal the number of members.
            /// </summary>
            MAX,

			// Names the CloudHub elements (018) use that no part gives a value; Colors holds this build's
			// (the banner's eight as the older banner gives them).
			BannerFill, BannerText, BlinkingBlue, BlinkingOrange, BlinkingRed, BlinkingTealPriority,
			BlinkingTealSolid, BlinkingYellow, BoxOnGreen, BrightBlue, BrightGray, BrightMangenta,
			BrightOrange, BrightPurple, BrightRed, BrightTeal, BrightTurquoise, BrightWhite, calling,
			callingDan, connectedMuted, connectedMutedLighten, ConvergenceBlue, Crimson,
			CriticalRing_Background, CriticalRing_Blink, CriticalRing_Border, DARK_BLUE, DarkBlue,
			DarkCrimson, DarkGray, DarkGrey, DarkOrange, DarkPurple, DarkRed, DarkTeal, DarkYellow, DimBlue,
			DimCyan, DimRed, DimYellow, Disabled, DodgerBlue, Empty, ErrorBlink, ErrorBorder, FadeGreen,
			FadeMangenta, FadeOrange, FadeRed, FadeTurquoise, FadeYellow, greenBlink, grey, greyLight1,
			greySmoke, HalfRed, Halfwhite, HiddenColour, Hold2_Background, Hold2_Border, Hold2Recall_Blink,
			Hold_Background, Hold_Border, HoldRecall_Blink, idle, Idle_Background, Idle_Border, idleLighten,
			InfoBlink, InfoBorder, IntercomYellow, InUse_Background, InUse_Blink, InUse_Border, Lavender,
			LIGHT_BLUE, LightBlue, LightCyan, LightGrayComplimentary, LightGreen, LightGrey, LightOrange,
			LightRed, LightTeal, LightYellow, LoginLogout, LtGreen, Mangenta, OffBlue, offline, orangeBlink,
			Pink, PriorityYellow, PureBlack, purpleBlink, ReadyRed, Red01, RemoteActive_Background,
			RemoteActive_Blink, RemoteActive_Border, Ring_Background, Ring_Blink, Ring_Border, ringing,
			ringingLighten, StrobingBlue, StrobingCyan, StrobingDarkRed, StrobingOrange, StrobingRed,
			StrobingYellow, TealBright, TextRed, TextWhite, Tomato, transparent, Turquoise, unknown,
			UsbOrange, Vermillion08, VeryDarkGray, VeryFadeYellow, VividRed, WarningBlink, WarningBorder,
			Yellow01, yellowBlink,
		}

		/// <summary>
		/// None to High are 0 to 3 in listing order; Intensities gives each its top-byte value.
		/// </summary>
		public enum Intensity
		{
			None,
			Low,
			Medium,
			High,
		}

		#region New Cloudhub translations from SDK
		/// <summary>
		/// None is 0 and the listed names take consecutive values, so BannerError_SMALL is 55 and
		/// Intercom_Subscribe_Mute_Failed, the first name after it, is 56.
		/// </summary>
		public enum Icon
		{
			None,
			NewGroup_WHITE_SMALL,
			NewGroup_BLUE_SMALL,
			Hoot_WHITE_SMALL,
			Hoot_WHITE_SMALL_MUTE,
			Hoot_BLUE_SMALL,
			Hoot_BLUE_SMALL_MUTE,
			Intercom_WHITE_SMALL,
			Intercom_WHITE_SMALL_MUTE,
			Intercom_BLUE_SMALL,
			Intercom_BLUE_SMALL_MUTE,
			Handset_WHITE_SMALL,
			Handset_WHITE_SMALL_MUTE,
			Handset_BLUE_SMALL,
			Handset_BLUE_SMALL_MUTE,
			Cancel_WHITE_SMALL,
			Star_WHITE_SMALL,
			Star_BLUE_SMALL,
			Locked_WHITE_SMALL,
			Locked_BLUE_SMALL,
			Bell_WHITE_SMALL,
			Bell_WHITE_SMALL_MUTE,
			Bell_BLUE_SMALL,
			Bell_BLUE_SMALL_MUTE,
			Speaker_WHITE_SMALL,
			Speaker_WHITE_SMALL_MUTE,
			Speaker_BLUE_SMALL,
			Speaker_BLUE_SMALL_MUTE,
			SoloOn_WHITE_SMALL,
			SoloOff_BLUE_SMALL,
			SpeechBubble_WHITE_SMALL,
			SpeechBubble_BLUE_SMALL,
			Dialpad_WHITE_SMALL,
			Dialpad_WHITE_SMALL_MUTE,
			Dialpad_BLUE_SMALL,
			Dialpad_BLUE_SMALL_MUTE,
			SpeakerBroadcast_WHITE_SMALL,
			SpeakerBroadcast_WHITE_SMALL_MUTE,
			SpeakerBroadcast_BLUE_SMALL,
			SpeakerBroadcast_BLUE_SMALL_MUTE,
			ChevronLeftLight_WHITE_LARGE,
			SpeakerOff_WHITE_LARGE,
			SpeakerOn_WHITE_LARGE,
			Close_WHITE_LARGE,
			ChevronRightLight_WHITE_LARGE,
			Microphone3Mute_WHITE_LARGE,
			Microphone3_WHITE_LARGE,
			Unlocked1_WHITE_LARGE,
			Locked_WHITE_LARGE,
			Speaker_WHITE_LARGE,
			SpeakerUnmuted_WHITE_LARGE,
			Divert_RED_SMALL,
			Voicemail_WHITE_SMALL,
			BannerSuccess_SMALL,
			BannerWarning_SMALL,
			BannerError_SMALL,

			// Names the CloudHub elements (018) use that no part numbers; they take the numbers after
			// BannerError_SMALL.
			Intercom_Subscribe_Mute_Failed, Intercom_Subscribe_Mute, Intercom_Subscribe_Unmute_Failed,
			Intercom_Subscribe_Unmute, Mute, Speaker, PrivacyLock, Priority, SpeakerDisabled,
			SpeakerDefault, ForwardDivert, Silence, Volume, PrivacyPadLock, VolumeMuted, Speedial,
			LockButton, SpeeddialOffline, AudiogroupBroadcast, VolumeOff, VolumeOn, UserFriends,
			VolumeMuteOffline, VolumeOffline, UserFriendsOffline, speaker_off, speaker, priority_high,
			privacy_flag_on, speaker_off_disabled, speaker_disabled, SpeakerOff, SpeakerOffRed, SpeakerRed,
			SpeakerMuted, Private, SpeakerWarning, SpeakerMutedWarning, Off, Ptt, DialTone, Microphone, Pbx,
			Hoot, RdOffVolumeActiveScreen, RdOnVolumeActiveScreen, Privacy, RdOffVolumeOfflineScreen,
			RdOnVolumeOfflineScreen, SdOffVolumeActiveScreen, SdOnVolumeActiveScreen,
			SdOffVolumeOfflineScreen, SdOnVolumeOfflineScreen, SdOnVolumeOnlineScreen,
			SdOffVolumeOnlineScreen, Unsupported, SpeedDialAgentVolumeOff, SpeedDialAgentVolumeOn,
			SpeedDialAgentPhoneOffLine, SpeedDialIconVol, SpeedDialIconNoVol,
			SpeedDialIconPhoneOffLineWithVol, SpeedDialIconPhoneOffLineNoVol, BackSpace, MuteButtonOn,
			MuteButtonOff, DefaultIcon, PrivacyLockOn, PrivacyLockOff, CdtActiveEmphasized, Unmute,
			Backspace, NextPrivacy, Muted, UnMuted, Details, SPEAKER_1, SPEAKER_OFF, HEADPHONE, ARROW_DOWN,
			BLANK, ARROW_UP, RhVolSettingMute, RhVolSettingUnMute, RhVolSettingPrivacy,
			RhVolSettingNoPrivacy, PrivacyOn, PrivacyOff, Microphone_Muted, Microphone_On, Privacy_Locked,
			Privacy_Enabled, Info, Warning, Error, Contacts, Wireless, AudioBroadcast, CloudPaging,
			CloudTVAudio, CloudDialTone, RingDown
		};

		/// <summary>
		/// Numbered implicitly from COMPONENT_PAGE = 0, so COMPONENT_BUTTON is 1 and
		/// COMPONENT_BANNER is 7.
		/// </summary>
		public enum DeviceComponent
		{
			COMPONENT_PAGE,
			COMPONENT_BUTTON,
			COMPONENT_SIMPLE_BUTTON,
			COMPONENT_HISTORY_BUTTON,
			COMPONENT_CALLWELL,
			COMPONENT_SIMPLE_CALLWELL,
			COMPONENT_VOLUME_GRAPHIC,
			COMPONENT_BANNER,
			/// <summary>
			/// An alias: COMPONENT_KEYBOARD equals COMPONENT_BANNER (7), so a switch cannot list
			/// both as separate cases, and converting 7 to text may give either name.
			/// </summary>
			COMPONENT_KEYBOARD = COMPONENT_BANNER,
			/// <summary>
			/// Implicit numbering continues from the alias's 7, so COMPONENT_LED is 8 and
			/// DEVICE_COMPONENTS ends at 14; Ready is then 15 and OnBoardSpeaker 18.
			/// </summary>
			COMPONENT_LED,
			COMPONENT_COMMAND_INTERFACE,
			COMPONENT_STATUS,
			COMPONENT_REMOVE_BUTTONS,
			COMPONENT_BACKLIGHT_CONTROL,
			COMPONENT_BOOTLOADER,
			DEVICE_COMPONENTS,

			// Components the 018 device and mode code name that no part numbers; they take the numbers
			// after DEVICE_COMPONENTS, so no packet of the device matches them.
			Ready, TouchScreen, Audio, OnBoardSpeaker
		}
		#endregion
		/// <summary>
		/// Every member up to PageNumber has an explicit code, and listing order differs from
		/// numeric order: the USB hub codes 0x3C to 0x41 come after 0x4A. No member here has 0x42,
		/// 0x43 or 0x46.
		/// </summary>
		public enum RegistrationCommandCodes
		{
			PowerOff = 0x00,
			RebootToApp = 0x01,
			RebootToBootloader = 0x02,
			SetBootMode = 0x03,
			ResetCodecLhs = 0x04,
			ResetCodecRhs = 0x05,
			ResetCodecInt = 0x06,
			ResetCodecExt = 0x07,
			EnableCodecLhs = 0x08,
			DisableCodecLhs = 0x09,
			EnableCodecRhs = 0x0A,
			DisableCodecRhs = 0x0B,
			EnableCodecInt = 0x0C,
			DisableCodecInt = 0x0D,
			EnableCodecExt = 0x0E,
			DisableCodecExt = 0x0F,
			CodecLhsMuteP = 0x10,
			CodecLhsUnmuteP = 0x11,
			CodecLhsMuteR = 0x12,
			CodecLhsUnmuteR = 0x13,
			CodecLhsVolumeUp = 0x14,
			CodecLhsVolumeDown = 0x15,
			CodecRhsMuteP = 0x16,
			CodecRhsUnmuteP = 0x17,
			CodecRhsMuteR = 0x18,
			CodecRhsUnmuteR = 0x19,
			CodecRhsVolumeUp = 0x1A,
			CodecRhsVolumeDown = 0x1B,
			CodecIntMuteP = 0x1C,
			CodecIntUnmuteP = 0x1D,
			CodecIntMuteR = 0x1E,
			CodecIntUnmuteR = 0x1F,
			CodecIntVolumeUp = 0x20,
			CodecIntVolumeDown = 0x21,
			CodecIntAmpEnable = 0x22,
			CodecIntAmpDisable = 0x23,
			CodecIntAmpGainMin = 0x24,
			CodecIntAmpGainLow = 0x25,
			CodecIntAmpGainMid = 0x26,
			CodecIntAmpGainHigh = 0x27,
			CodecExtMuteP = 0x28,
			CodecExtUnmuteP = 0x29,
			CodecExtMuteR = 0x2A,
			CodecExtUnmuteR = 0x2B,
			CodecExtVolumeUp = 0x2C,
			CodecExtVolumeDown = 0x2D,
			MicLedOn = 0x2E,
			MicLedOff = 0x2F,
            ResetLcdCpu1 = 0x30,
            ResetLcdCpu2 = 0x31,
            SetBootModeLcdCpu1 = 0x32,
            SetBootModeLcdCpu2 = 0x33,
            ClearBootModeLcdCpu1 = 0x34,
            ClearBootModeLcdCpu2 = 0x35,
			ResetKeyboard = 0x36,
			LockKeyboard = 0x37,
			UnLockKeyboard = 0x38,
			LedOff = 0x39,
			LedOn = 0x3A,
			KeepAlive = 0x3B,
			KeepAliveEnable = 0x44,
			KeepAliveDisable = 0x45,
			GetRhsStatus = 0x47,
			GetLhsStatus = 0x48,
			UsbHub1DisableHighSpeed = 0x49,
			UsbHub1EnableHighSpeed = 0x4A,
			UsbHub1VBusEnable = 0x3C,
			UsbHub1VBusDisable = 0x3D,
			UsbHub2VBusEnable = 0x3E,
			UsbHub2VBusDisable = 0x3F,
			UsbHub1Reset = 0x40,
			UsbHub2Reset = 0x41,
			Status = 0x7E,
			PageNumber = 0x7F,

			// The onboard speaker commands 018 names; no part gives their codes, so they take the
			// numbers after PageNumber.
			OnboardSpeakerImplant,
			/// <summary>
			/// With OnboardSpeakerImplant at PageNumber + 1 = 0x80, this member is 0x81; these two
			/// are the only codes in the enum with bit 7 set.
			/// </summary>
			OnboardSpeakerVolumeDefaults
		}

		/// <summary>
		/// Statuses numbered implicitly from GLOBAL_STATUS_MIN = 0 and MIN_COMMON = 1, so
		/// GLOBAL_STATUS_OK is 2. Each module's statuses sit between a MIN_ and a MAX_ marker of
		/// its own name, so a test such as MIN_LED &lt; s &lt; MAX_LED places a status in its
		/// module. Adding or removing any member renumbers everything after it.
		/// </summary>
		public enum GlobalStatus
		{
			GLOBAL_STATUS_MIN = 0x0000,
			GLOBAL_STATUS_MIN_COMMON = 0x0001,
			/* General status */
			GLOBAL_STATUS_OK,
			GLOBAL_STATUS_ERROR,
			GLOBAL_STATUS_NOT_FOUND,
			/* Configuration status */
			GLOBAL_STATUS_INITIALIZING,
			GLOBAL_STATUS_CONFIGURING,
			GLOBAL_STATUS_CONFIGURED,
			/* Operation status */
			GLOBAL_STATUS_IDLE,
			GLOBAL_STATUS_READY,
			/* Read/Write status */
			GLOBAL_STATUS_PENDING,
			/// <summary>
			/// READ sits in the read/write block without the GLOBAL_STATUS_ prefix and takes a
			/// number (11) like the rest, so removing it would lower every later value by one,
			/// including the one hru_status_t copies.
			/// </summary>
			READ,
			GLOBAL_STATUS_READING,
			GLOBAL_STATUS_READ_OK,
			GLOBAL_STATUS_READ_ERROR,
			GLOBAL_STATUS_PENDING_WRITE,
			GLOBAL_STATUS_WRITING,
			GLOBAL_STATUS_WRITE_OK,
			GLOBAL_STATUS_WRITE_ERROR,
			/* Memory operations */
			GLOBAL_STATUS_MEM_ADDRESS_INVALID,
			GLOBAL_STATUS_MEM_OK,
			GLOBAL_STATUS_MEM_FAIL,
			GLOBAL_STATUS_MEM_OVERFLOW,
			GLOBAL_STATUS_MEM_EMPTY,
			GLOBAL_STATUS_MEM_CORRUPTED,
			/* Argument-related */
			GLOBAL_STATUS_INVALID_ARGUMENTS,
			GLOBAL_STATUS_INVALID_POINTER,
			GLOBAL_STATUS_INVALID_ADDRESS,
			GLOBAL_STATUS_INVALID_VALUE,
			GLOBAL_STATUS_VALUE_OUT_OF_RANGE,

			GLOBAL_STATUS_NOT_SUPPORTED,
			/// <summary>
			/// MAX_COMMON is 31 and MIN_CLOCK follows at 32; after the common block, each module's
			/// MIN marker is the previous module's MAX marker plus one, with no gap.
			/// </summary>
			GLOBAL_STATUS_MAX_COMMON,
			/* MODULE: Clock status */
			GLOBAL_STATUS_MIN_CLOCK,
			GLOBAL_STATUS_CLOCK_OK,
			GLOBAL_STATUS_CLOCK_FAIL,
			GLOBAL_STATUS_CLOCK_HSI_ACTIVE,
			GLOBAL_STATUS_CLOCK_HSI_DEACTIVE,
			GLOBAL_STATUS_CLOCK_HSE_ACTIVE,
			GLOBAL_STATUS_CLOCK_HSE_DEACTIVE,
			GLOBAL_STATUS_CLOCK_LSI_ACTIVE,
			GLOBAL_STATUS_CLOCK_LSI_DEACTIVE,
			GLOBAL_STATUS_CLOCK_LSE_ACTIVE,
			GLOBAL_STATUS_CLOCK_LSE_DEACTIVE,
			GLOBAL_STATUS_MAX_CLOCK,
			/* MODULE: CPU status */
			GLOBAL_STATUS_MIN_CPU,
			GLOBAL_STATUS_CPU_OK,
			GLOBAL_STATUS_CPU_HALT,
			GLOBAL_STATUS_CPU_ACTIVE,
			GLOBAL_STATUS_CPU_SLEEP,
			GLOBAL_STATUS_CPU_DEEP_SLEEP,
			GLOBAL_STATUS_CPU_STOP,
			GLOBAL_STATUS_CPU_STANDBY,
			GLOBAL_STATUS_CPU_HIBERNATE,
			GLOBAL_STATUS_CPU_HARD_FAULT,
			GLOBAL_STATUS_CPU_MEM_FAULT,
			GLOBAL_STATUS_CPU_BUS_FAULT,
			GLOBAL_STATUS_CPU_IS_MASTER,
			GLOBAL_STATUS_CPU_IS_SLAVE,
			GLOBAL_STATUS_MAX_CPU,
			/* Peripherals status */
			/* MODULE: Power status */
			GLOBAL_STATUS_MIN_POWER,
			GLOBAL_STATUS_POWER_OK,
			GLOBAL_STATUS_POWER_LOW_VOLTAGE,
			GLOBAL_STATUS_POWER_LIMIT_REACHED,
			GLOBAL_STATUS_POWER_IDLE,
			GLOBAL_STATUS_POWER_ACTIVE,
			GLOBAL_STATUS_POWER_FAIL,
			GLOBAL_STATUS_MAX_POWER,

			GLOBAL_STATUS_MIN_UART,
			GLOBAL_STATUS_UART_OK,
			GLOBAL_STATUS_UART_NOT_FOUND,
			GLOBAL_STATUS_UART_INITIALIZING,
			GLOBAL_STATUS_UART_CONFIGURED,
			GLOBAL_STATUS_UART_INCORRECT_SETTINGS,
			GLOBAL_STATUS_UART_IDLE,
			GLOBAL_STATUS_UART_ACTIVE,
			GLOBAL_STATUS_UART_USE_POLL,
			GLOBAL_STATUS_UART_USE_INTERRUPTS,
			GLOBAL_STATUS_UART_USE_DMA,
			GLOBAL_STATUS_UART_RX_OK,
			GLOBAL_STATUS_UART_TX_OK,
			GLOBAL_STATUS_UART_RX_ERROR,
			GLOBAL_STATUS_UART_TX_ERROR,
			GLOBAL_STATUS_UART_DRIVER_ERROR,
			GLOBAL_STATUS_MAX_UART,

			/* MODULE: I2C low layer status */
			GLOBAL_STATUS_MIN_I2C,



			/// <summary>
			/// The I2C, SPI, DMA, CRC, USB_IN, USB_OUT, SWD and TIMER modules list only their two
			/// markers, so each pair holds adjacent numbers (I2C is 84 and 85) and no status falls
			/// between them.
			/// </summary>
			GLOBAL_STATUS_MAX_I2C,

			/* MODULE: SPI low layer status */
			GLOBAL_STATUS_MIN_SPI,

			GLOBAL_STATUS_MAX_SPI,

			/* MODULE: DMA low layer status */
			GLOBAL_STATUS_MIN_DMA,

			GLOBAL_STATUS_MAX_DMA,

			/* MODULE: CRC low layer status */
			GLOBAL_STATUS_MIN_CRC,

			GLOBAL_STATUS_MAX_CRC,

			GLOBAL_STATUS_MIN_USB_IN,

			GLOBAL_STATUS_MAX_USB_IN,

			GLOBAL_STATUS_MIN_USB_OUT,

			GLOBAL_STATUS_MAX_USB_OUT,

			/* End of Peripheral layer status list */

			/* Device modules status */
			/* LED module status */
			GLOBAL_STATUS_MIN_LED,
			GLOBAL_STATUS_LED_OK,
			GLOBAL_STATUS_LED_NOT_FOUND,
			GLOBAL_STATUS_LED_DRIVER_ERROR,
			GLOBAL_STATUS_LED_PATTERN_OK,
			GLOBAL_STATUS_LED_PATTERN_ERROR,
			GLOBAL_STATUS_LED_PATTERN_INVALID,
			GLOBAL_STATUS_LED_ERROR,
			GLOBAL_STATUS_MAX_LED,
			/* Keyboard module status */
			GLOBAL_STATUS_MIN_KB,
			GLOBAL_STATUS_KB_OK,
			GLOBAL_STATUS_KB_NOT_FOUND,
			GLOBAL_STATUS_KB_DRIVER_FAIL,
			/* Driver status */
			GLOBAL_STATUS_KB_ERROR,
			GLOBAL_STATUS_KB_KEY_EVENT,
			GLOBAL_STATUS_KB_FIFO_READING,
			GLOBAL_STATUS_KB_FIFO_READ_OK,
			GLOBAL_STATUS_KB_FIFO_OVERFLOW,
			GLOBAL_STATUS_KB_IDLE,
			GLOBAL_STATUS_KB_CONFIGURING,
			GLOBAL_STATUS_KB_READY,
			GLOBAL_STATUS_KB_NOT_READY,
			GLOBAL_STATUS_KB_INVALID_INTERRRUPT,

			GLOBAL_STATUS_MAX_KB,

			GLOBAL_STATUS_MIN_SWD,

			GLOBAL_STATUS_MAX_SWD,

			GLOBAL_STATUS_MIN_LOGGER,
			GLOBAL_STATUS_LOGGER_OK,
			GLOBAL_STATUS_LOGGER_ERROR,
			GLOBAL_STATUS_LOGGER_ACTIVE,
			GLOBAL_STATUS_LOGGER_INACTIVE,
			GLOBAL_STATUS_LOGGER_LEVEL_DEBUG,
			GLOBAL_STATUS_LOGGER_LEVEL_INFO,
			GLOBAL_STATUS_LOGGER_LEVEL_WARN,
			GLOBAL_STATUS_LOGGER_LEVEL_ERROR,
			GLOBAL_STATUS_LOGGER_LEVEL_CRITICAL,
			GLOBAL_STATUS_LOGGER_PORT_INVALID,

			GLOBAL_STATUS_MAX_LOGGER,

			GLOBAL_STATUS_MIN_TIMER,
			GLOBAL_STATUS_MAX_TIMER,
			GLOBAL_STATUS_MIN_MEMORY,
			GLOBAL_STATUS_MEMORY_OK,
			GLOBAL_STATUS_MEMORY_FAIL,
			GLOBAL_STATUS_MEMORY_FULL,
			GLOBAL_STATUS_MEMORY_EMPTY,
			GLOBAL_STATUS_MEMORY_INACCESSIBLE,
			GLOBAL_STATUS_MEMORY_INVALID_ADDRESS,
			GLOBAL_STATUS_MEMORY_PROTECTED,
			GLOBAL_STATUS_MEMORY_READ_OK,
			GLOBAL_STATUS_MEMORY_WRITE_OK,
			GLOBAL_STATUS_MEMORY_READ_FAIL,
			GLOBAL_STATUS_MEMORY_WRITE_FAIL,
			GLOBAL_STATUS_MEMORY_OUT_OF_RANGE,

			GLOBAL_STATUS_MAX_MEMORY,


			/* MODULE: RTOS status */
			GLOBAL_STATUS_MIN_RTOS,
			GLOBAL_STATUS_RTOS_OK,
			GLOBAL_STATUS_RTOS_FAIL,
			GLOBAL_STATUS_RTOS_HALTED,
			GLOBAL_STATUS_RTOS_NOT_AVAILABLE,

			/* RTOS - Semaphore specific  */
			GLOBAL_STATUS_RTOS_MUTEX_LOCKED,
			GLOBAL_STATUS_RTOS_MUTEX_UNLOCKED,
			GLOBAL_STATUS_RTOS_MUTEX_LOCK_FAIL,
			GLOBAL_STATUS_RTOS_MUTEX_UNLOCK_FAIL,

			/* RTOS - Queue specific  */
			GLOBAL_STATUS_RTOS_QUE_OK,
			GLOBAL_STATUS_RTOS_QUE_CREATE_FAIL,
			GLOBAL_STATUS_RTOS_QUE_OVERFLOW,
			GLOBAL_STATUS_RTOS_QUE_EMPTY,

			/* RTOS - Mailbox specific  */
			GLOBAL_STATUS_RTOS_MAILB_OK,
			GLOBAL_STATUS_RTOS_MAILB_CREATE_FAIL,
			GLOBAL_STATUS_RTOS_MAILB_MAILB_OVERFLOW,
			GLOBAL_STATUS_RTOS_MAILB_EMPTY,
			/* RTOS - Task specific  */
			GLOBAL_STATUS_RTOS_TASK_OK,
			GLOBAL_STATUS_RTOS_TASK_CREATE_FAIL,
			GLOBAL_STATUS_RTOS_TASK_TERMINATED,
			GLOBAL_STATUS_RTOS_TASK_BLOCKED_FOREVER,
			GLOBAL_STATUS_RTOS_TASK_ERROR,
			GLOBAL_STATUS_MAX_RTOS,

			/* MODULE: FWU status */
			GLOBAL_STATUS_MIN_FWU,
			GLOBAL_STATUS_FWU_OK,
			GLOBAL_STATUS_FWU_STARTED,
			GLOBAL_STATUS_FWU_DOWNLOADING,
			GLOBAL_STATUS_FWU_PENDING_DOWNLOAD,
			GLOBAL_STATUS_FWU_FLASHING,
			GLOBAL_STATUS_FWU_VALIDATING,
			GLOBAL_STATUS_FWU_COMPLETE,
			GLOBAL_STATUS_FWU_REBOOTING,
			GLOBAL_STATUS_FWU_INVALID_IMAGE,
			GLOBAL_STATUS_FWU_ERROR,
			GLOBAL_STATUS_FWU_INCORRECT_VERSION,
			GLOBAL_STATUS_MAX_FWU,
			/* MODULE: Audio status */
			GLOBAL_STATUS_MIN_AUDIO,
			GLOBAL_STATUS_AUDIO_OK,
			GLOBAL_STATUS_AUDIO_AMP_FAULT_DETECTED,
			/// <summary>
			/// The audio module ends the list: AUDIO_OK is 187, AMP_FAULT_DETECTED 188 and
			/// MAX_AUDIO 189, with GLOBAL_STATUS_MAX following at 190.
			/// </summary>
			GLOBAL_STATUS_MAX_AUDIO,
			/* End of Device modules rules */
			GLOBAL_STATUS_MAX
		} //From RegistrationCommandCodes.h

		/// <summary>
		/// The status event name the 018 controller waits for before it resets the internal amp; it
		/// stands for the amp fault status, the one status of the audio module that asks for a reset.
		/// </summary>
		public enum hru_status_t : uint
		{
			/// <summary>
			/// Takes the amp fault status through a cast, so its value is 188 and follows any
			/// renumbering of GlobalStatus when compiled.
			/// </summary>
			LAST_SPEAKER_RESET = (uint)GlobalStatus.GLOBAL_STATUS_AUDIO_AMP_FAULT_DETECTED
		}

		/// <summary>
		/// Codes used on the LCD side. The numbers 0x00 to 0x03, 0x3B, 0x44, 0x45, 0x7E and 0x7F
		/// are also members of RegistrationCommandCodes; 0x04 to 0x08 are backlight steps here but
		/// codec commands there, and the conversion methods above go by number alone.
		/// </summary>
		public enum RegistrationCommandCodesLcd
		{
			P2_PWR_OFF = 0x00,
			P2_REBOOT_TO_APP = 0x01,
			P2_REBOOT_TO_BTLDR = 0x02,
			P2_SET_BOOT_MODE = 0x03,
			P2_SET_BACKLIGHT_FULL = 0x04,
			P2_SET_BACKLIGHT_OFF = 0x05,
			P2_SET_BACKLIGHT_MID = 0x06,
			P2_SET_BACKLIGHT_INCREASE = 0x07,
			P2_SET_BACKLIGHT_DECREASE = 0x08,
			P2_KEEP_ALIVE = 0x3B,
			P2_KEEP_ALIVE_ENABLE = 0x44,
			P2_KEEP_ALIVE_DISABLE = 0x45,
			/// <summary>
			/// 0x46 is the only LCD code with no RegistrationCommandCodes member of the same
			/// number, so converting it to the main enum gives an unnamed value.
			/// </summary>
			P2_WDT_SERVICE_DISABLE = 0x46,
			P2_STATUS = 0x7E,
			P2_PAGE_NUM = 0x7F,

			// The name the 018 firmware upgrade uses for the reboot into the bootloader.
			RebootToBoot = P2_REBOOT_TO_BTLDR
		}

		//LCD commands from CH V8.2
		public enum BtldrCmd
		{
			BTLDR_CMD_NOP,
			BTLDR_CMD_CONNECT,
			BTLDR_CMD_DISCONNECT,
			BTLDR_CMD_GET_CURR_FW_VER,
			BTLDR_CMD_GET_CURR_HW_VER,
			BTLDR_CMD_REBOOT_TO_BTLDR,
			BTLDR_CMD_REBOOT_TO_APP,
			BTLDR_CMD_EXECUTE_APP,
			BTLDR_CMD_ERASE_SECTOR,
			BTLDR_CMD_ERASE_ALL,
			BTLDR_CMD_READ_BYTE,
			BTLDR_CMD_READ_WORD,
			BTLDR_CMD_READ_BULK,
			BTLDR_CMD_READ_FILE,
			BTLDR_CMD_WRITE_BYTE,
			BTLDR_CMD_WRITE_WORD,
			BTLDR_CMD_WRITE_BULK,
			BTLDR_CMD_WRITE_FILE,
			BTLDR_CMD_WAIT,
			/// <summary>
			/// MAX follows the nineteen commands from NOP (0) to WAIT (18), so its value is 19, the
			/// number of commands.
			/// </summary>
			BTLDR_CMD_MAX
		};

		/// <summary>
		/// Holds only the two bounds of the application's sector range, 5 and 11, with no member
		/// for the sectors between them.
		/// </summary>
		public enum BtldrMemSectorForApp
		{
			BTLDR_MEM_SECTOR_FOR_APP_START = 5,
			BTLDR_MEM_SECTOR_FOR_APP_END = 11
		};

		public enum BtldrStatus
		{
			/// <summary>
			/// BTLDR_STATUS_OK is 0 and every other status is nonzero, up to CHECKSUM_ERROR at 9,
			/// so a test against zero separates success from failure.
			/// </summary>
			BTLDR_STATUS_OK,
			BTDLR_STATUS_NOK,
			BTLDR_STATUS_WRONG_DIR,
			BTLDR_STATUS_ERASE_FAIL,
			BTLDR_STATUS_MEMORY_SECTOR_INVALID,
			BTLDR_STATUS_MEMORY_ADDRESS_INVALID,
			BTLDR_STATUS_MEMORY_ACCESS_DATA_SIZE_INVALID,
			BTLDR_STATUS_READ_FAIL,
			BTLDR_STATUS_WRITE_FAIL,
			BTLDR_STATUS_CHECKSUM_ERROR,
		};

		public enum BtldrCmdDir
		{
			BTLDR_CMD_DIR_HOST_TO_TARGET,		/**< Command was sent from host PC to attached HCS */
			BTLDR_CMD_DIR_TARGET_TO_HOST		/**< Response or error was sent from attached HCS to host PC */
		};

		/// <summary>
		/// Each released code is its pressed code plus 0x80 (LhsPinPressed 0x71 and released 0xF1;
		/// Rhs 0x70 and 0xF0), the same bit 7 offset as the pairs in CloudHubButtons.
		/// </summary>
		public enum PlugEventCodes
        {

			LhsPinPressed = 0x71,
			LhsPinReleased = 0xF1,
			RhsPinReleased = 0xF0,
			RhsPinPressed = 0x70
		}

		/// <summary>
		/// Character for each dialpad index, keyed by uint from 0 to 11, the same range as the
		/// twelve Dialpad entries in CloudHubButtons. The values run 1 to 9, then "*", "0" and "#",
		/// so index 9 gives "*" and index 10 gives "0". An index outside 0 to 11 throws
		/// KeyNotFoundException through the indexer.
		/// </summary>
		public static Dictionary<uint, string> CloudHubDialPadIndexCharacterMap = new Dictionary<uint, string>
		{
			{ 0, "1" },
			{ 1, "2" },
			{ 2, "3" },
			{ 3, "4" },
			{ 4, "5" },
			{ 5, "6" },
			{ 6, "7" },
			{ 7, "8" },
			{ 8, "9" },
			{ 9, "*" },
			{ 10, "0" },
			{ 11, "#" }
		};
	}
}
