using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Proxy settings view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ProxySettings
    {
        /// <summary>
        /// Empty constructor for design support.
        /// </summary>
        public ProxySettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxySettings"/> class.
        /// </summary>
        /// <param name="proxySettingsViewModel">Proxy Settings View Model.</param>
        public ProxySettings(IProxySettingsViewModel proxySettingsViewModel)
            : this()
        {
            // The settings view binds to the injected view model.
            DataContext = proxySettingsViewModel;
        }
    }
}
