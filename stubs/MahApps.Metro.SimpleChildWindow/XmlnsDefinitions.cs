// Stands in for MahApps.Metro.SimpleChildWindow: maps the XML namespace that the pages use to ChildWindow.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/simplechildwindow", "MahApps.Metro.SimpleChildWindow")]
