using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace C9Theme;

/// <summary>
/// This resource dictionary supports a shared property. It allows sharing of <see cref="ResourceDictionary" />
/// throughout your entire application or a local instance in a UserControl, Window, or any type that
/// inherits DependencyObject.
/// </summary>
[ExcludeFromCodeCoverage]
public class SharedResourceDictionary : ResourceDictionary
{
    private Uri _sourceUri;

    /// <summary>
    /// Outside the designer, the first dictionary loaded for a URI is cached, and later ones with
    /// the same URI merge that cached instance instead of loading the XAML again.
    /// </summary>
    public new Uri Source
    {
        // At run time the base Source is set only for the first load, so the stored URI is
        // returned instead.
        get => IsInDesignMode ? base.Source : _sourceUri;
        set
        {
            if (IsInDesignMode)
            {
                try
                {
                    // In the designer the URI is recorded and loaded directly, and nothing is cached.
                    _sourceUri = new Uri(value.OriginalString, UriKind.RelativeOrAbsolute);
                }
                catch
                {
                    //Ignored
                }

                base.Source = value;
                return;
            }

            try
            {
                _sourceUri = new Uri(value.OriginalString, UriKind.RelativeOrAbsolute);
            }
            catch
            {
                //Ignored
            }

            // The cache is keyed by the Uri as given, so two spellings of the same resource load
            // twice.
            if (!_sharedDictionaries.ContainsKey(value))
            {
                base.Source = value;
                _sharedDictionaries.Add(value, this);
            }
            else
            {
                MergedDictionaries.Add(_sharedDictionaries[value]);
            }
        }
    }

    /// <summary>
    /// Reads the default value of the design-mode property, which the designer sets to true.
    /// </summary>
    private static bool IsInDesignMode => (bool)DependencyPropertyDescriptor
        .FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject))
        .Metadata.DefaultValue;

    public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
}
