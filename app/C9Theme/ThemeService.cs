/*
 * Applies a theme and an accent color to one target ResourceDictionary by overwriting its entries
 * under the MetroPalette keys. Setting SelectedTheme loads the matching brush XAML into a fresh
 * dictionary, copies its base entries into the target and derives background shades by blending
 * background with foreground. Setting SelectedAccentBrush writes the accent and blends it over the
 * target's current background into highlight shades. Both paths end by pointing the Idle and
 * Offline keys at entries already written, chosen by the current theme.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Prism.Mvvm;

namespace C9Theme;

[ExcludeFromCodeCoverage]
public class ThemeService : BindableBase, IThemeService
{
    private readonly ResourceDictionary _targetResourceDictionary;
    /// <summary>
    /// Accent applied by Init and exposed through DefaultAccent.
    /// </summary>
    private readonly AccentBrushInstance _defaultAccent;
    private AccentBrushInstance _selectedAccentBrush;
    /// <summary>
    /// Null until first set; while it is null, ManageOfflineIdleBrush does nothing.
    /// </summary>
    private ThemeMode? _selectedTheme;

    public ThemeService(ResourceDictionary targetResourceDictionary)
    {
        _targetResourceDictionary = targetResourceDictionary;
        _defaultAccent = new AccentBrushInstance(Color.FromRgb(117, 132, 177), "Deep Sky Blue");
        // Default points to the most recently constructed instance, so a second ThemeService
        // replaces it.
        Default = this;
    }

    public static IThemeService Default { get; private set; }

    public AccentBrushInstance SelectedAccentBrush
    {
        get => _selectedAccentBrush;
        set
        {
            // Equality compares Name only, so assigning an instance with the same name but another
            // color is ignored. Null is stored and announced, but ChangeAccentBrush skips it, and
            // the dictionary keeps the previous accent entries.
            if (Equals(value, _selectedAccentBrush))
            {
                return;
            }

            _selectedAccentBrush = value;
            RaisePropertyChanged(nameof(SelectedAccentBrush));
            ChangeAccentBrush(value, _targetResourceDictionary);
        }
    }

    public ThemeMode? SelectedTheme
    {
        get => _selectedTheme;
        set
        {
            // An unchanged value still raises PropertyChanged so bindings re-read it, but no
            // resources are reloaded.
            if (value == _selectedTheme)
            {
                RaisePropertyChanged(nameof(SelectedTheme));
                return;
            }

            var oldValue = _selectedTheme;
            // The field is updated before ChangeTheme runs because ManageOfflineIdleBrush reads
            // SelectedTheme to pick the Classic or the default mapping.
            _selectedTheme = value;
            RaisePropertyChanged(nameof(SelectedTheme));
            ChangeTheme(oldValue, value, _targetResourceDictionary);
        }
    }

    public ResourceDictionary TargetResourceDictionary { get; set; }

    private void ChangeAccentBrush(AccentBrushInstance newAccentBrush, ResourceDictionary resourceDictionary)
    {
        if (newAccentBrush != null)
        {
            ManageAccentRelatedBrushes(resourceDictionary, newAccentBrush);
        }
    }

    /// <summary>
    /// A null newTheme leaves the dictionary untouched. Otherwise a new ResourceDictionary is
    /// loaded from the brushes XAML for Dark or Classic, or from the light file for any other
    /// value. That dictionary becomes the source read by ManageThemeRelatedBrushes.
    /// </summary>
    public void ChangeTheme(ThemeMode? oldTheme, ThemeMode? newTheme, ResourceDictionary resourceDictionary)
    {
        ResourceDictionary newResource = null;
        if (newTheme != null)
        {
            switch (newTheme)
            {
                case ThemeMode.Dark:
                    newResource = new ResourceDictionary
                        { Source = new Uri("pack://application:,,,/DrameNix;component/C9Theme/Brushes/DarkBrushes.xaml", UriKind.RelativeOrAbsolute) };
                    break;
                case ThemeMode.Classic:
                    newResource = new ResourceDictionary
                        { Source = new Uri("pack://application:,,,/DrameNix;component/C9Theme/Brushes/ClassicBrushes.xaml", UriKind.RelativeOrAbsolute) };
                    break;
                default:
                    newResource = new ResourceDictionary
                        { Source = new Uri("pack://application:,,,/DrameNix;component/C9Theme/Brushes/LightBrushes.xaml", UriKind.RelativeOrAbsolute) };
                    break;
            }
        }


        if (newTheme != null)
        {
            ManageThemeRelatedBrushes(resourceDictionary, newResource);
        }
    }


    /// <summary>
    /// Linear blend of every channel, alpha included: percent weights source, 1 - percent weights
    /// target, and the cast to byte truncates. Example with percent 0.5, source R 117 and target R
    /// 0: 58.5 truncates to 58. A percent between 0 and 1 keeps each channel within 0 to 255.
    /// </summary>
    public static Color Combine(Color source, Color target, double percent)
    {
        var a = (byte)(source.A * (double)percent + target.A * (1.0 - percent));
        var r = (byte)(source.R * (double)percent + target.R * (1.0 - percent));
        var g = (byte)(source.G * (double)percent + target.G * (1.0 - percent));
        var b = (byte)(source.B * (double)percent + target.B * (1.0 - percent));
        return Color.FromArgb(a, r, g, b);
    }

    /// <summary>
    /// On a fresh instance the theme is applied first while no accent is selected, so only theme
    /// entries and background shades are written. Setting the accent next finds BackgroundColorKey
    /// in the target and fills in the highlight, accent, idle and offline entries.
    /// </summary>
    public void Init()
    {
        SelectedTheme = ThemeMode.Dark;
        SelectedAccentBrush = _defaultAccent;
    }

    /// <summary>
    /// Reads the background from the target dictionary itself, so a theme must already be applied
    /// there; the unboxing cast needs BackgroundColorKey to hold a Color. Example: with the default
    /// accent over a background whose R is 0, Highlight R is 58 and LowerHighlight R is 35.
    /// </summary>
    private void ManageAccentRelatedBrushes(ResourceDictionary resourceDictionary,
        AccentBrushInstance accentBrushInstance)
    {
        var highlightColor =
            Combine(accentBrushInstance.Color, (Color)resourceDictionary[MetroPalette.BackgroundColor], 0.5);
        var highlightBrush = new SolidColorBrush(highlightColor);
        // A frozen brush is read-only and can be shared across threads and by every element that
        // uses the resource.
        highlightBrush.Freeze();

        var lowerHighlightColor =
            Combine(accentBrushInstance.Color, (Color)resourceDictionary[MetroPalette.BackgroundColor], 0.3);
        var lowerHighlightBrush = new SolidColorBrush(lowerHighlightColor);
        lowerHighlightBrush.Freeze();

        resourceDictionary[MetroPalette.LowerHighlightBrush] = lowerHighlightBrush;
        resourceDictionary[MetroPalette.LowerHighlightColor] = lowerHighlightColor;
        resourceDictionary[MetroPalette.HighlightBrush] = highlightBrush;
        resourceDictionary[MetroPalette.HighlightColor] = highlightColor;
        // Stores the instance's own frozen Brush object.
        resourceDictionary[MetroPalette.AccentBrush] = accentBrushInstance.Brush;
        resourceDictionary[MetroPalette.AccentColor] = accentBrushInstance.Color;
        // Runs last because the default mapping copies the LowerHighlight entries written just
        // above.
        ManageOfflineIdleBrush(resourceDictionary);
    }

    /// <summary>
    /// resourceDictionary is the target being updated, and targetDictionary is the freshly loaded
    /// theme XAML that every value is read from. Highlights are blended over the new theme's
    /// background, the same inputs the accent path uses once that background has been copied.
    /// </summary>
    private void ManageThemeRelatedBrushes(ResourceDictionary resourceDictionary,
        ResourceDictionary targetDictionary)
    {
        if (SelectedAccentBrush != null)
        {
            var highlightColor =
                Combine(SelectedAccentBrush.Color, (Color)targetDictionary[MetroPalette.BackgroundColor], 0.5);
            var highlightBrush = new SolidColorBrush(highlightColor);
            highlightBrush.Freeze();
            resourceDictionary[MetroPalette.HighlightBrush] = highlightBrush;
            resourceDictionary[MetroPalette.HighlightColor] = highlightColor;

            var lowerHighlightColor =
                Combine(SelectedAccentBrush.Color, (Color)targetDictionary[MetroPalette.BackgroundColor], 0.3);
            var lowerHighlightBrush = new SolidColorBrush(lowerHighlightColor);
            lowerHighlightBrush.Freeze();
            resourceDictionary[MetroPalette.LowerHighlightBrush] = lowerHighlightBrush;
            resourceDictionary[MetroPalette.LowerHighlightColor] = lowerHighlightColor;
        }

        // With a black background and a white foreground, the R values of Lower, Lowest, Medium
        // and MediumPlus come out as 76, 127, 38 and 20.
        var lowerColor = Combine((Color)targetDictionary[MetroPalette.BackgroundColor],
            (Color)targetDictionary[MetroPalette.ForegroundColor], 0.7);
        var lowerBrush = new SolidColorBrush(lowerColor);
        lowerBrush.Freeze();

        resourceDictionary[MetroPalette.LowerBackgroundBrush] = lowerBrush;
        resourceDictionary[MetroPalette.LowerBackgroundColor] = lowerColor;

        var lowestColor = Combine((Color)targetDictionary[MetroPalette.BackgroundColor],
            (Color)targetDictionary[MetroPalette.ForegroundColor], 0.5);
        var lowestBrush = new SolidColorBrush(lowestColor);
        lowestBrush.Freeze();

        resourceDictionary[MetroPalette.LowestBackgroundBrush] = lowestBrush;
        resourceDictionary[MetroPalette.LowestBackgroundColor] = lowestColor;

        var mediumColor = Combine((Color)targetDictionary[MetroPalette.BackgroundColor],
            (Color)targetDictionary[MetroPalette.ForegroundColor], 0.85);
        var mediumBrush = new SolidColorBrush(mediumColor);
        mediumBrush.Freeze();

        resourceDictionary[MetroPalette.MediumBackgroundBrush] = mediumBrush;
        resourceDictionary[MetroPalette.MediumBackgroundColor] = mediumColor;

        var mediumPlusColor = Combine((Color)targetDictionary[MetroPalette.BackgroundColor],
            (Color)targetDictionary[MetroPalette.ForegroundColor], 0.92);
        var mediumPlusBrush = new SolidColorBrush(mediumPlusColor);
        mediumPlusBrush.Freeze();

        resourceDictionary[MetroPalette.MediumPlusBackgroundBrush] = mediumPlusBrush;
        resourceDictionary[MetroPalette.MediumPlusBackgroundColor] = mediumPlusColor;

        // Overwrites only these keys in the target; any other entries it holds are left as they
        // are.
        resourceDictionary[MetroPalette.BackgroundBrush] = targetDictionary[MetroPalette.BackgroundBrush];
        resourceDictionary[MetroPalette.ButtonBackgroundBrush] = targetDictionary[MetroPalette.ButtonBackgroundBrush];
        resourceDictionary[MetroPalette.ButtonBackgroundColor] = targetDictionary[MetroPalette.ButtonBackgroundColor];
        resourceDictionary[MetroPalette.BackgroundColor] = targetDictionary[MetroPalette.BackgroundColor];
        resourceDictionary[MetroPalette.ForegroundBrush] = targetDictionary[MetroPalette.ForegroundBrush];
        resourceDictionary[MetroPalette.ForegroundColor] = targetDictionary[MetroPalette.ForegroundColor];
        resourceDictionary[MetroPalette.TransparentBrush] = targetDictionary[MetroPalette.TransparentBrush];
        resourceDictionary[MetroPalette.TransparentColor] = targetDictionary[MetroPalette.TransparentColor];
        resourceDictionary[MetroPalette.NegativeColor] = targetDictionary[MetroPalette.NegativeColor];
        resourceDictionary[MetroPalette.NegativeBrush] = targetDictionary[MetroPalette.NegativeBrush];
        resourceDictionary[MetroPalette.PositiveBrush] = targetDictionary[MetroPalette.PositiveBrush];
        resourceDictionary[MetroPalette.PositiveColor] = targetDictionary[MetroPalette.PositiveColor];
        resourceDictionary[MetroPalette.WarningBrush] = targetDictionary[MetroPalette.WarningBrush];
        resourceDictionary[MetroPalette.WarningColor] = targetDictionary[MetroPalette.WarningColor];
        resourceDictionary[MetroPalette.NewWarningBrush] = targetDictionary[MetroPalette.NewWarningBrush];
        resourceDictionary[MetroPalette.NewWarningColor] = targetDictionary[MetroPalette.NewWarningColor];
        resourceDictionary[MetroPalette.PbxGreenBrush] = targetDictionary[MetroPalette.PbxGreenBrush];
        resourceDictionary[MetroPalette.PbxGreenColor] = targetDictionary[MetroPalette.PbxGreenColor];
        resourceDictionary[MetroPalette.PbxRedBrush] = targetDictionary[MetroPalette.PbxRedBrush];
        resourceDictionary[MetroPalette.PbxRedColor] = targetDictionary[MetroPalette.PbxRedColor];
        resourceDictionary[MetroPalette.RatingBrush] = targetDictionary[MetroPalette.RatingBrush];
        resourceDictionary[MetroPalette.RatingColor] = targetDictionary[MetroPalette.RatingColor];
        resourceDictionary[MetroPalette.RedBrush] = targetDictionary[MetroPalette.RedBrush];
        resourceDictionary[MetroPalette.RedColor] = targetDictionary[MetroPalette.RedColor];
        resourceDictionary[MetroPalette.BorderBrush] = targetDictionary[MetroPalette.BorderBrush];
        resourceDictionary[MetroPalette.BorderColor] = targetDictionary[MetroPalette.BorderColor];
        resourceDictionary[MetroPalette.BlueBrush] = targetDictionary[MetroPalette.BlueBrush];
        resourceDictionary[MetroPalette.BlueColor] = targetDictionary[MetroPalette.BlueColor];
        resourceDictionary[MetroPalette.ToggledBackgroundBrush] = targetDictionary[MetroPalette.ToggledBackgroundBrush];
        resourceDictionary[MetroPalette.ToggledBackgroundColor] = targetDictionary[MetroPalette.ToggledBackgroundColor];
        resourceDictionary[MetroPalette.HoverBackgroundBrush] = targetDictionary[MetroPalette.HoverBackgroundBrush];
        resourceDictionary[MetroPalette.HoverBackgroundColor] = targetDictionary[MetroPalette.HoverBackgroundColor];
        resourceDictionary[MetroPalette.GrayBrush] = targetDictionary[MetroPalette.GrayBrush];
        resourceDictionary[MetroPalette.GrayColor] = targetDictionary[MetroPalette.GrayColor];
        resourceDictionary[MetroPalette.DeepToggledBackgroundBrush] =
            targetDictionary[MetroPalette.DeepToggledBackgroundBrush];
        resourceDictionary[MetroPalette.DeepToggledBackgroundColor] =
            targetDictionary[MetroPalette.DeepToggledBackgroundColor];
        resourceDictionary[MetroPalette.BlackBrush] = targetDictionary[MetroPalette.BlackBrush];
        resourceDictionary[MetroPalette.BlackColor] = targetDictionary[MetroPalette.BlackColor];
        resourceDictionary[MetroPalette.InactiveBrush] = targetDictionary[MetroPalette.InactiveBrush];
        resourceDictionary[MetroPalette.InactiveColor] = targetDictionary[MetroPalette.InactiveColor];
        resourceDictionary[MetroPalette.SelectionBackgroundColor] =
            targetDictionary[MetroPalette.SelectionBackgroundColor];
        resourceDictionary[MetroPalette.SelectionBackgroundBrush] =
            targetDictionary[MetroPalette.SelectionBackgroundBrush];
        resourceDictionary[MetroPalette.DragDropBrush] = targetDictionary[MetroPalette.DragDropBrush];
        resourceDictionary[MetroPalette.DragDropColor] = targetDictionary[MetroPalette.DragDropColor];
        // Skipped while no accent is selected, because the default mapping reads LowerHighlight
        // entries that exist only after an accent has been blended in.
        if (SelectedAccentBrush != null)
        {
            ManageOfflineIdleBrush(resourceDictionary);
        }
    }

    public AccentBrushInstance DefaultAccent => _defaultAccent;

    /// <summary>
    /// Aliases the Idle and Offline keys to entries already in the target, so it must run after
    /// those are written. Classic sets Idle to Background and Offline to MediumPlusBackground; any
    /// other theme sets Idle to LowerHighlight and Offline to Background. The stored objects are
    /// those held at call time, so later overwrites of the source keys reach the aliases only when
    /// this runs again.
    /// </summary>
    private void ManageOfflineIdleBrush(ResourceDictionary resourceDictionary)
    {
        if (SelectedTheme != null)
        {
            switch (SelectedTheme.Value)
            {
                case ThemeMode.Classic:
                    resourceDictionary[MetroPalette.IdleColor] = resourceDictionary[MetroPalette.BackgroundColor];
                    resourceDictionary[MetroPalette.IdleBrush] = resourceDictionary[MetroPalette.BackgroundBrush];
                    resourceDictionary[MetroPalette.OfflineColor] =
                        resourceDictionary[MetroPalette.MediumPlusBackgroundColor];
                    resourceDictionary[MetroPalette.OfflineBrush] =
                        resourceDictionary[MetroPalette.MediumPlusBackgroundBrush];
                    break;
                default:
                    resourceDictionary[MetroPalette.IdleColor] =
                        resourceDictionary[MetroPalette.LowerHighlightColor];
                    resourceDictionary[MetroPalette.IdleBrush] =
                        resourceDictionary[MetroPalette.LowerHighlightBrush];
                    resourceDictionary[MetroPalette.OfflineColor] =
                        resourceDictionary[MetroPalette.BackgroundColor];
                    resourceDictionary[MetroPalette.OfflineBrush] =
                        resourceDictionary[MetroPalette.BackgroundBrush];
                    break;
            }
        }
    }
}
