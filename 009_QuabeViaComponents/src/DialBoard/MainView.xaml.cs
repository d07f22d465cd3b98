/*
 * Code-behind for the main view that wires up the view model and clears keyboard focus on mouse
 * down.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace QuabeVia.Components.DialBoard
{
    [ExcludeFromCodeCoverage]
    public partial class MainView
    {
        public MainView(IMainViewModel mainViewModel)
        {
            // Set before InitializeComponent so XAML bindings resolve against it.
            DataContext = mainViewModel;
            InitializeComponent();
        }

        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Keyboard.ClearFocus();
        }
    }
}
