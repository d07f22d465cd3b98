/*
 * Pairs an accent Color with a frozen SolidColorBrush of it and a display name. Instances compare
 * equal and hash by Name alone, so two instances with the same name but different colors count as
 * the same accent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Prism.Mvvm;

namespace C9Theme;

[ExcludeFromCodeCoverage]
public class AccentBrushInstance : BindableBase
{
    public Color Color { get; }

    public AccentBrushInstance(Color color, string name)
    {
        Color = color;
        Brush = new SolidColorBrush(color);
        Brush.Freeze();
        Name = name;
    }

    /// <summary>
    /// Name is settable, but changing it also changes equality and the hash code.
    /// </summary>
    public string Name { get; set; }

    public SolidColorBrush Brush { get; }

    public override bool Equals(object obj)
    {
        return obj is AccentBrushInstance accentBrushInstance &&
               accentBrushInstance.Name == Name;
    }

    public override int GetHashCode()
    {
        return Name.GetHashCode();
    }
}
