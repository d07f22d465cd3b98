// Stand-in for System.Windows.Interactivity: the XML namespace the pages name it by.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
