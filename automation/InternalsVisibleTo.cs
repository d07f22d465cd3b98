// Lets the tests and the example drive the back-end clients, which the library keeps internal.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("C9Automation.Tests")]
[assembly: InternalsVisibleTo("C9Automation.Example")]
