/*
 * Takes its view model as DataContext. Once loaded, it turns its host window into a borderless,
 * fixed-size, transparent window that closes on Escape.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    ///     Interaction logic for GlobalSearchView.xaml
    /// </summary>
    public partial class GlobalSearchView : IGlobalSearchView
    {
        public GlobalSearchView(IGlobalSearchViewModel vm)
        {
            // Set before InitializeComponent so that bindings in the markup resolve against the
            // view model from the start.
            DataContext = vm;
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // GetWindow returns null when the view is not hosted in a window, and in that case
            // nothing is changed.
            if (window != null)
            {
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowStyle = WindowStyle.None;
                window.Background = Brushes.Transparent;
                window.PreviewKeyDown += (o, args) =>
                {
                    if (args.Key == Key.Escape)
                    {
                        window.Close();
                        args.Handled = true;
                    }
                };
            }
        }
    }
}
