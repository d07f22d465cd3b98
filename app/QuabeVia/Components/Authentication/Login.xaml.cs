using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Login view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Login
    {
        /// <summary>
        /// Empty constructor for design support.
        /// </summary>
        public Login()
        {
            // Required before the view model is assigned in the injecting constructor.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Login"/> class.
        /// </summary>
        /// <param name="loginViewModel">Login View Model.</param>
        public Login(LoginViewModel loginViewModel)
            : this()
        {
            // The login view takes its bindings from the injected view model.
            DataContext = loginViewModel;
        }
    }
}
