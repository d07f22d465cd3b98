/*
 * Holds the string keys under which theme colors and brushes are stored in resource dictionaries,
 * mostly as Color and Brush pairs. ThemeService reads and writes the target dictionary through
 * these keys. Lookups match a key's string value, not the field name.
 */
using System.Diagnostics.CodeAnalysis;

namespace C9Theme;
[ExcludeFromCodeCoverage]
public static class MetroPalette
{
    /// <summary>
    /// ThemeService copies these keys unchanged from the loaded theme XAML into the target
    /// dictionary on every theme change. Here the string values equal the field names.
    /// </summary>
    public static string BlueColor = "BlueColor";
    public static string BlueBrush = "BlueBrush";
    public static string BorderColor = "BorderColor";
    public static string BorderBrush = "BorderBrush";
    public static string ButtonBackgroundColor = "ButtonBackgroundColor";
    public static string ButtonBackgroundBrush = "ButtonBackgroundBrush";
    public static string DeepToggledBackgroundColor = "DeepToggledBackgroundColor";
    public static string DeepToggledBackgroundBrush = "DeepToggledBackgroundBrush";
    public static string ToggledBackgroundColor = "ToggledBackgroundColor";
    public static string ToggledBackgroundBrush = "ToggledBackgroundBrush";
    public static string HoverBackgroundColor = "HoverBackgroundColor";
    public static string HoverBackgroundBrush = "HoverBackgroundBrush";
    public static string SelectionBackgroundColor = "SelectionBackgroundColor";
    public static string SelectionBackgroundBrush = "SelectionBackgroundBrush  ";
    public static string GrayColor = "GrayColor";
    public static string GrayBrush = "GrayBrush";
    public static string InactiveColor = "InactiveColor";
    public static string InactiveBrush = "InactiveBrush";

    /// <summary>
    /// From here on, most string values carry a Key suffix that the field names lack. Background
    /// and foreground are copied from the theme and also feed the blended shades below.
    /// </summary>
    public static string BackgroundColor = "BackgroundColorKey";
    public static string BackgroundBrush = "BackgroundBrushKey";
    public static string ForegroundColor = "ForegroundColorKey";
    public static string ForegroundBrush = "ForegroundBrushKey";
    public static string PositiveBrush = "PositiveBrushKey";
    public static string PositiveColor = "PositiveColorKey";
    public static string NegativeBrush = "NegativeBrushKey";
    public static string NegativeColor = "NegativeColorKey";
    /// <summary>
    /// Accent entries come from the selected AccentBrushInstance, not from the theme file.
    /// </summary>
    public static string AccentColor = "AccentColorKey";
    public static string AccentBrush = "AccentBrushKey";
    public static string WarningBrush = "WarningBrushKey";
    public static string NewWarningBrush = "NewWarningBrushKey";
    public static string WarningColor = "WarningColorKey";
    public static string NewWarningColor = "NewWarningColorKey";
    public static string BlackBrush = "BlackBrushKey";
    public static string BlackColor = "BlackColorKey";
    public static string RedColor = "RedColor";
    public static string RedBrush = "RedBrush";
    public static string TransparentColor = "TransparentColorKey";
    public static string TransparentBrush = "TransparentBrushKey";
    public static string DragDropColor = "DragDropColor";
    public static string DragDropBrush = "DragDropBrush";
    /// <summary>
    /// ThemeService never writes the DarkGreen or GreenBackground keys, so a theme change leaves
    /// whatever the target dictionary already holds for them.
    /// </summary>
    public static string DarkGreenBrush = "DarkGreenBackgroundBrush";
    public static string GreenBackgroundColor = "GreenBackgroundColor";
    public static string GreenBackgroundBrush = "GreenBackgroundBrush";
    /// <summary>
    /// ThemeService does not copy Idle and Offline. It points them at other entries, and the choice
    /// depends on whether the theme is Classic.
    /// </summary>
    public static string IdleColor = "IdleColorKey";
    public static string IdleBrush = "IdleBrushKey";
    public static string OfflineColor = "OfflineColorKey";
    public static string OfflineBrush = "OfflineBrushKey";
    public static string PbxGreenColor = "PbxGreenColorKey";
    public static string PbxGreenBrush = "PbxGreenBrushKey";
    public static string PbxRedColor = "PbxRedColorKey";
    public static string PbxRedBrush = "PbxRedBrushKey";
    /// <summary>
    /// Written from the accent blended 30% over the background.
    /// </summary>
    public static string LowerHighlightBrush = "LowerHighlightBrushKey";
    public static string LowerHighlightColor = "LowerHighlightColorKey";

    /// <summary>
    /// Recomputed on each theme change as blends of background toward foreground: MediumPlus 92%,
    /// Lower 70%, Medium 85% and Lowest 50% background.
    /// </summary>
    public static string MediumPlusBackgroundColor = "MeduiumPlusBackgroundColorKey";
    public static string MediumPlusBackgroundBrush = "MeduiumPlusBackgroundBrushKey";
    public static string LowerBackgroundColor = "LowerBackgroundColorKey";
    public static string LowerBackgroundBrush = "LowerBackgroundBrushKey";
    public static string MediumBackgroundColor = "MediumBackgroundColorKey";
    public static string MediumBackgroundBrush = "MediumBackgroundBrushKey";
    public static string LowestBackgroundColor = "LowestBackgroundColorKey";
    public static string LowestBackgroundBrush = "LowestBackgroundBrushKey";
    /// <summary>
    /// Highlight is the accent blended 50% over the background.
    /// </summary>
    public static string HighlightBrush = "HighlightBrushKey";
    public static string HighlightColor = "HighlightColorKey";

    /// <summary>
    /// Rating is copied from the theme, like the first group.
    /// </summary>
    public static string RatingColor = "RatingColorKey";
    public static string RatingBrush = "RatingBrushKey";
}
