using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Security;
using System.Security.Authentication;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Proxy settings view model.
    /// </summary>
    public class ProxySettingsViewModel : BindableBase, IProxySettingsViewModel
    {
        /// <summary>
        /// Application Settings Cache Service.
        /// </summary>
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        /// <summary>
        /// Proxy Adapter.
        /// </summary>
        private readonly IProxyAdapter _proxyAdapter;

        /// <summary>
        /// Connection provider.
        /// </summary>
        private readonly IConnectionProvider _connectionProvider;

        /// <summary>
        /// Property change listener.
        /// </summary>
        private readonly PropertyChangeListener<ProxySettingsViewModel> _propertyChangeListener;

        /// <summary>
        /// Proxy settings address.
        /// </summary>
        private string _address;

        /// <summary>
        /// Flag indicating is auto proxy detection enabled.
        /// </summary>
        private bool _enableAutoProxyDetection;

        /// <summary>
        /// Flag indicating is proxy enabled.
        /// </summary>
        private bool _enableProxy;

        /// <summary>
        /// Flag indicating are proxy credentials enabled.
        /// </summary>
        private bool _enableProxyCredentials;

        /// <summary>
        /// Flag indicating is the child window open.
        /// </summary>
        private bool _isOpen;

        /// <summary>
        /// Proxy password.
        /// </summary>
        private SecureString _password;

        /// <summary>
        /// Proxy port.
        /// </summary>
        private int _port;

        /// <summary>
        /// Proxy user name.
        /// </summary>
        private string _userName;

        /// <summary>
        /// Use direct connection or not.
        /// </summary>
        private bool _useDirectConnection;

        /// <summary>
        /// Disable local cache load flag.
        /// </summary>
        private bool _disableLocalCacheLoad;

        /// <summary>
        /// Flag indicating user uses proxy info from cache.
        /// </summary>
        private bool _usesProxyInfoFromCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxySettingsViewModel"/> class.
        /// </summary>
        /// <param name="applicationSettingsCacheService">Application Settings Cache Service.</param>
        /// <param name="proxyAdapter">Proxy Adapter.</param>
        /// <param name="connectionProvider">ConnectionProvider.</param>
        public ProxySettingsViewModel(
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IProxyAdapter proxyAdapter,
            IConnectionProvider connectionProvider)
        {
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _proxyAdapter = proxyAdapter;
            _connectionProvider = connectionProvider;
            // Editing happens on the view model's fields; nothing is saved until OK runs.
            OkCommand = new DelegateCommand(OnOk);
            CancelCommand = new DelegateCommand(OnCancel);
            LoadCommand = new DelegateCommand(OnLoad);

            _propertyChangeListener = new PropertyChangeListener<ProxySettingsViewModel>(this);

            // Turning proxy off clears the address and port fields.
            _propertyChangeListener.Subscribe(
                nameof(EnableProxy),
                _ =>
                    OnEnableProxy());

            // Turning credentials off clears the user name and password fields.
            _propertyChangeListener.Subscribe(
                nameof(EnableProxyCredentials),
                _ =>
                    OnEnableProxyCredentials());
        }

        /// <summary>
        /// Gets load command.
        /// </summary>
        public ICommand LoadCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether is proxy child window open.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether auto proxy detection is enabled.
        /// </summary>
        public bool EnableAutoProxyDetection
        {
            get => _enableAutoProxyDetection;
            set
            {
                // Auto detection and a manual proxy are exclusive; enabling one clears the other.
                // Only a true value triggers this, so the two setters do not loop.
                if (SetProperty(ref _enableAutoProxyDetection, value) && value)
                {
                    EnableProxy = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether proxy is enabled.
        /// </summary>
        public bool EnableProxy
        {
            get => _enableProxy;
            set
            {
                if (SetProperty(ref _enableProxy, value) && value)
                {
                    EnableAutoProxyDetection = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the proxy address.
        /// </summary>
        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public SecureString Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether proxy credentials are enabled.
        /// </summary>
        public bool EnableProxyCredentials
        {
            get => _enableProxyCredentials;
            set => SetProperty(ref _enableProxyCredentials, value);
        }

        /// <summary>
        /// Gets or sets flag indicating is direct connection is enabled.
        /// </summary>
        public bool UseDirectConnection
        {
            get => _useDirectConnection;
            set => SetProperty(ref _useDirectConnection, value);
        }

        /// <summary>
        /// Gets or sets flag indicating is local cache load disabled.
        /// </summary>
        public bool DisableLocalCacheLoad
        {
            get => _disableLocalCacheLoad;
            set => SetProperty(ref _disableLocalCacheLoad, value);
        }

        /// <summary>
        /// Gets proxy adapter.
        /// </summary>
        public IProxyAdapter ProxyAdapter => _proxyAdapter;

        /// <summary>
        /// Gets ok command.
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// Gets command.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Handles enable proxy.
        /// </summary>
        private void OnEnableProxy()
        {
            // Only a false value clears the fields, so turning the proxy back on leaves blank
            // fields to fill in.
            if (!EnableProxy)
            {
                Address = string.Empty;
                Port = 0;
            }
        }

        /// <summary>
        /// Handles proxy credentials.
        /// </summary>
        private void OnEnableProxyCredentials()
        {
            if (!EnableProxyCredentials)
            {
                UserName = string.Empty;
                // The password becomes an empty SecureString rather than null.
                Password = string.Empty.ConvertToSecureString();
            }
        }

        /// <summary>
        /// Handles load command.
        /// </summary>
        private void OnLoad()
        {
            // Auto detection is loaded first; loading EnableProxy as true afterwards turns auto
            // detection off again.
            EnableAutoProxyDetection = _proxyAdapter.ProxyInfo.EnableAutoProxyDetection;
            EnableProxy = _proxyAdapter.ProxyInfo.EnableProxy;
            // The address and port are read only when the proxy is enabled, otherwise "" and 0.
            Address = EnableProxy ? _proxyAdapter.ProxyInfo.ProxyAddress : string.Empty;
            Port = EnableProxy ? _proxyAdapter.ProxyInfo.ProxyPort : 0;
            EnableProxyCredentials = _proxyAdapter.ProxyInfo.EnableProxyCredentials;
            UserName = EnableProxyCredentials ? _proxyAdapter.ProxyInfo.ProxyUserName : string.Empty;
            // The password is read from the stored settings only when credentials are enabled;
            // otherwise it is an empty SecureString.
            Password = EnableProxyCredentials ? _proxyAdapter.ProxyInfo.ProxyUserPassword : string.Empty.ConvertToSecureString();
            UseDirectConnection = _applicationSettingsCacheService.UseDirectConnection;
            DisableLocalCacheLoad = _applicationSettingsCacheService.DisableLocalCacheLoad;
        }

        /// <summary>
        /// Handles cancel.
        /// </summary>
        private void OnCancel()
        {
            // Cancel saves nothing; the edited fields stay until the next load.
            IsOpen = false;
        }



        /// <summary>
        /// Override password related fields in cached settings and reset proxy client properties.
        /// </summary>
        private void OnOk()
        {
            // Fields of disabled features are stored as empty or 0, never the last typed values.
            _applicationSettingsCacheService.ProxyInfo.EnableAutoProxyDetection = EnableAutoProxyDetection;
            _applicationSettingsCacheService.ProxyInfo.EnableProxy = EnableProxy;
            _applicationSettingsCacheService.ProxyInfo.ProxyAddress = EnableProxy ? Address : string.Empty;
            _applicationSettingsCacheService.ProxyInfo.ProxyPort = EnableProxy ? Port : 0;
            _applicationSettingsCacheService.ProxyInfo.EnableProxyCredentials = EnableProxyCredentials;
            _applicationSettingsCacheService.ProxyInfo.ProxyUserName = EnableProxyCredentials ? UserName : string.Empty;
            _applicationSettingsCacheService.ProxyInfo.ProxyUserPassword = EnableProxyCredentials ? Password : string.Empty.ConvertToSecureString();
            _applicationSettingsCacheService.UseDirectConnection = UseDirectConnection;
            _applicationSettingsCacheService.DisableLocalCacheLoad = DisableLocalCacheLoad;
            // Saving comes before the connection provider is updated, so the stored settings match
            // what the new proxy client uses.
            _applicationSettingsCacheService.Save();

            _connectionProvider.UserName = EnableProxyCredentials ? UserName : string.Empty;
            _connectionProvider.Password = EnableProxyCredentials ? Password : string.Empty.ConvertToSecureString();
            // Reset after the credentials are set so that the rebuilt client picks them up.
            _connectionProvider.ResetProxyClient();
            IsOpen = false;
        }
    }
}
