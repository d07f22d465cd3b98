// Stands in for MahApps.Metro: maps the XML namespace that the pages use to the controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
