// Stands in for Hardcodet.NotifyIcon.Wpf: maps the XML namespace that the pages use to TaskbarIcon.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]
