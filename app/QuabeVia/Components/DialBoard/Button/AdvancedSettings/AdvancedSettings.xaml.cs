/*
 * Code-behind for the advanced settings view. Once loaded, it makes its hosting window fixed-size,
 * borderless and transparent, and lets Escape close it.
 */
namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for AdvancedSettings.xaml
    /// </summary>
    public partial class AdvancedSettings
    {
        public AdvancedSettings()
        {
            this.InitializeComponent();
            // The hosting window is looked up only after load, because Window.GetWindow needs the
            // control to be in a window's visual tree.
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            if (parentWindow is not null)
            {
                parentWindow.ResizeMode = ResizeMode.NoResize;
                parentWindow.WindowStyle = WindowStyle.None;
                parentWindow.Background = Brushes.Transparent;

                // PreviewKeyDown tunnels before child controls see the key, so Escape closes the
                // window even when a child has focus. Setting Handled stops further routing of the
                // key.
                parentWindow.PreviewKeyDown += (o, args) =>
                {
                    if (args.Key == Key.Escape)
                    {
                        parentWindow.Close();
                        args.Handled = true;
                    }
                };
            }
        }
    }
}
