/*
 * WPF user control that takes its view model through the constructor and uses it as the binding
 * source.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.DialBoard;

[ExcludeFromCodeCoverage]
public partial class MainView : UserControl
{
    public MainView(IMainViewModel mainViewModel)
    {
        // Set before InitializeComponent so XAML bindings see the view model as soon as they are
        // created.
        DataContext = mainViewModel;
        InitializeComponent();
    }
}
