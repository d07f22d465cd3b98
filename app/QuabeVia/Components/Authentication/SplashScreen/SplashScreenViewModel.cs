/*
 * Splash screen view model whose two flags raise change notices through SetProperty and are set by
 * SplashScreenManager during the VDI check.
 */
using Prism.Mvvm;

namespace QuabeVia.Components.Authentication.SplashScreen
{
    public class SplashScreenViewModel : BindableBase, ISplashScreenViewModel
    {
        private bool _checkVdiModeComplete;
        private bool _isLoading;

        /// <summary>
        /// Set to true once the VDI check has ended and is not reset here.
        /// </summary>
        public bool CheckVdiModeComplete
        {
            get { return _checkVdiModeComplete; }
            set { SetProperty(ref _checkVdiModeComplete, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
    }
}
