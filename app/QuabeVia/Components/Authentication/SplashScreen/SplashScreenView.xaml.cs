/*
 * Splash screen view; its constructor that takes a view model binds that model as the DataContext.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication.SplashScreen
{
    /// <summary>
    /// Interaction logic for SplashScreenView.xaml
    /// </summary>
    public partial class SplashScreenView : UserControl
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }

        public SplashScreenView(ISplashScreenViewModel splashScreenViewModel)
            : this()
        {
            DataContext = splashScreenViewModel;
        }
    }
}
