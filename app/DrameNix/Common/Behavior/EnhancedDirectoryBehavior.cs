/*
 * Hosts a WebView2 browser for the directory inside a Border and shows or hides it as IsOpen
 * changes. Opening resolves services from Container, starts and configures the browser on first
 * use, and logs in by polling a page script. It then replays any pending navigation request from
 * the directory service as a script call. Closing only removes the browser from the Border, so the
 * container keeps it for the next opening. Container must be set before IsOpen turns true, because
 * every opening resolves its services through it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using C9Logging.Contracts;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.WebView2;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.EnhancedDirectory;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Microsoft.Web.WebView2.Wpf;


namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    public class EnhancedDirectoryBehavior : Behavior<Border>
    {
        /// <summary>
        /// View model resolved from the container; its BusyText and IsBusy report startup failure
        /// or success to the view.
        /// </summary>
        private IEnhancedDirectoryViewModel _enhancedDirectoryViewModel;
        public static readonly DependencyProperty ContainerProperty =              
                DependencyProperty.Register(
                "Container",
                typeof(IContainerProvider),
                typeof(EnhancedDirectoryBehavior),
                new PropertyMetadata(default(IContainerProvider)) );

        /// <summary>
        /// Defaults to false; the change callback drives opening and closing.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(
                "IsOpen",
                typeof(bool),
                typeof(EnhancedDirectoryBehavior),
                new PropertyMetadata(false, OnIsOpenChanged));
       
        /// <summary>
        /// These service properties are filled by ResolveDependencies on each opening and stay null
        /// until the first one.
        /// </summary>
        public INotificationService NotificationService { get; private set;}
        public IDirectoryService DirectoryService { get; private set;}
        public ILogService LogService { get; private set ;}
        public IDispatcherProvider DispatcherProvider { get; private set;}
        public IApplicationSettingsCacheService ApplicationSettingsCacheService { get; private set;}
        public IAccessTokenManager AccessTokenManager { get; private set;}
        public IEventAggregator EventAggregator { get; private set; }

        public IEnhancedDirectoryContainer EnhancedDirectoryContainer { get; private set; }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EnhancedDirectoryBehavior)d).OnIsOpenChanged(e);
        }

        private void ResolveDependencies()
        {
            this.NotificationService = Container.Resolve<INotificationService>();
            this.DirectoryService = Container.Resolve<IDirectoryService>();
            this.LogService = Container.Resolve<ILogService>();
            this.DispatcherProvider = Container.Resolve<IDispatcherProvider>();
            this.ApplicationSettingsCacheService = Container.Resolve<IApplicationSettingsCacheService>();
            this.AccessTokenManager = Container.Resolve<IAccessTokenManager>();
            this.EventAggregator = Container.Resolve<IEventAggregator>();
            this.EnhancedDirectoryContainer = Container.Resolve<IEnhancedDirectoryContainer>();
            this._enhancedDirectoryViewModel = Container.Resolve<IEnhancedDirectoryViewModel>();
        }

        /// <summary>
        /// When opening, services are resolved first. Then the browser is either started (no
        /// element yet) or reattached (an existing element whose last connection succeeded).
        /// Finally the pending navigation request is acted on.
        /// </summary>
        protected virtual async Task OnIsOpenChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!IsOpen)
            {
                // Detaching the child hides the browser without disposing it.
                AssociatedObject.Child = null;
                return;
            }

            ResolveDependencies();

            if(WebView2Element == null)
            {       
                await StartEnhancedDirectory();
            }
            else if ((bool?)WebView2Element.GetValue(WebView2Extensions.LastConnectionStatusProperty) == true)
            {
                AssociatedObject.Child = WebView2Element;
            }

            switch (DirectoryService.NavigationRequest.RequestType)
            {
                case EnhancedDirectoryNavigationRequestType.OpenById:                                  
                    // JsonConvert.ToString turns the parameter into a quoted JSON string literal,
                    // so quotes or backslashes in it are escaped inside the script. Afterwards the
                    // request is reset to OpenDefault so the next opening does not repeat it.
                    await WebView2Element.CoreWebView2.ExecuteScriptAsync($"stlx.app.api.showProfile({{\"concept/id\": {JsonConvert.ToString(DirectoryService.NavigationRequest.Parameter)}}});");
                    DirectoryService.NavigationRequest = new EnhancedDirectoryNavigationRequest(EnhancedDirectoryNavigationRequestType.OpenDefault, string.Empty);                    
                    break;
                case EnhancedDirectoryNavigationRequestType.Search:                  
                    await WebView2Element.CoreWebView2.ExecuteScriptAsync($"stlx.app.api.showSearchResults({{\"text\": {JsonConvert.ToString(DirectoryService.NavigationRequest.Parameter)}}});");
                    DirectoryService.NavigationRequest = new EnhancedDirectoryNavigationRequest(EnhancedDirectoryNavigationRequestType.OpenDefault, string.Empty);
                    break;
                // OpenDefault needs no script; the page stays where it is.
                case EnhancedDirectoryNavigationRequestType.OpenDefault:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IContainerProvider Container
        {
            get => (IContainerProvider)GetValue(ContainerProperty);
            set => SetValue(ContainerProperty, value);
        }

        /// <summary>
        /// Read through the container on every access, so it reflects whatever element the
        /// container currently holds.
        /// </summary>
        private WebView2 WebView2Element => EnhancedDirectoryContainer.WebView2;

        /// <summary>
        /// Navigates to LoginUrl, then polls the page's isLoggedIn script until it returns true or
        /// twenty checks have run. Waits grow linearly: after check n the wait is 250*(n+1) ms, so
        /// the 19 waits total 250*(2+...+20) = 52,250 ms. A result that does not parse as a boolean
        /// counts as not logged in, and the method then returns false.
        /// </summary>
        private async Task<bool> ConnectToDirectory()
        {
            WebView2Element.Source = new Uri(DirectoryService.LoginUrl);         

            byte retries = 1;
            bool loginState;
            while (!bool.TryParse(await WebView2Element.ExecuteScriptAsync("stlx.app.api.isLoggedIn();"), out loginState) || !loginState)
            {
                // Postfix increment means the comparison uses the old count, so the loop breaks on
                // the 20th check, when retries was 20.
                if (retries++ >= 20)
                {
                    break;
                }
                await Task.Delay(250 * retries);
            }

            return loginState;
        }

        /// <summary>
        /// Creates the environment and initialises CoreWebView2 with it. Only after that does it
        /// apply settings and the extension hooks, because CoreWebView2 and its Settings are not
        /// available before EnsureCoreWebView2Async completes. The crash-recovery hook is given
        /// StartEnhancedDirectory, so a recovery runs the same startup path.
        /// </summary>
        private async Task WebView2ComponentSetupForEnhancedDirectory()
        {
            EnhancedDirectoryHostObject enhancedDirectoryHostObject = new EnhancedDirectoryHostObject(WebView2Element, AccessTokenManager, DirectoryService, LogService);
            CoreWebView2Environment webView2Environment = await GetWebView2EnvironmentForEnhancedDirectory();
            await WebView2Element.EnsureCoreWebView2Async(webView2Environment);
            ApplySettingsForEnhancedDirectory();
            WebView2Element.OnlyAllowBasicKeybindings(LogService);
            WebView2Element.IgnoreFunctionKeys(LogService);
            await WebView2Element.ClearUpToNDaysAgo(LogService); // 90 Days by default
            WebView2Element.AddHostObject(enhancedDirectoryHostObject);
            WebView2Element.PlayFadeInFromLeftEntryAnimationOnVisibilityChange(LogService);
            WebView2Element.OpenNewWindowRequestsInCurrentView(LogService);
            WebView2Element.SuspendWhenNotInUse(LogService);
            WebView2Element.RecoverOnCrash(StartEnhancedDirectory, DispatcherProvider, LogService);
            WebView2Element.UseTraderColors();
            WebView2Element.ForbidDownloads(LogService);
            WebView2Element.DismissModals(LogService);
            WebView2Element.DenyAccessOutsideOfHost(LogService);
            WebView2Element.OnConnectionErrorReloadOrNavigateToAddressSilentlyEveryNSeconds(LogService);
            WebView2Element.RestrictCors();
            WebView2Element.EnforceHttps();
            WebView2Element.AddProxyCredentials(ApplicationSettingsCacheService.ProxyInfo, LogService);
            WebView2Element.AddTouchSupportForCursorVisibility();
        }

        /// <summary>
        /// Turns off browser chrome and built-in dialogs; developer tools and the zoom control are
        /// enabled only while trace logging is on.
        /// </summary>
        private void ApplySettingsForEnhancedDirectory()
        {
            CoreWebView2Settings coreWebView2Settings = WebView2Element.CoreWebView2.Settings;
            coreWebView2Settings.IsBuiltInErrorPageEnabled = false;
            coreWebView2Settings.IsPinchZoomEnabled = false;
            coreWebView2Settings.IsStatusBarEnabled = false;
            coreWebView2Settings.IsSwipeNavigationEnabled = false;
            coreWebView2Settings.AreDefaultContextMenusEnabled = false;
            coreWebView2Settings.AreDefaultScriptDialogsEnabled = false;            
            coreWebView2Settings.AreDevToolsEnabled = LogService.IsTraceEnabled();
            coreWebView2Settings.IsZoomControlEnabled = LogService.IsTraceEnabled();
        }

        /// <summary>
        /// Builds the environment with fixed options and media-related browser switches. The null
        /// browser folder selects the installed WebView2 runtime, and user data goes to the
        /// directory cache path.
        /// </summary>
        public async Task<CoreWebView2Environment> GetWebView2EnvironmentForEnhancedDirectory()
        {
            CoreWebView2EnvironmentOptions coreWebView2EnvironmentOptions =
                new CoreWebView2EnvironmentOptions
                {
                    Language = "en-US",
                    EnableTrackingPrevention = false,
                    AreBrowserExtensionsEnabled = false,
                    IsCustomCrashReportingEnabled = true,
                    AllowSingleSignOnUsingOSPrimaryAccount = false,
                    ScrollBarStyle = CoreWebView2ScrollbarStyle.Default
                };

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(" --enable-media-stream --use-fake-ui-for-media-stream --enable-usermedia-screen-capturing --enable-javascript ");
            coreWebView2EnvironmentOptions.AdditionalBrowserArguments = stringBuilder.ToString();
                          
            return await CoreWebView2Environment.CreateAsync(null, WebView2Extensions.CachePathEnhancedDirectory, coreWebView2EnvironmentOptions);
        }

        private void AddBrowserArgumentsProxy(System.Text.StringBuilder builder)
        {
            Uri proxyUri = ConnectionProvider.CurrentProxy?.GetProxy(new Uri(DirectoryService.LoginUrl));

            if (proxyUri == null || string.IsNullOrEmpty(proxyUri.Host))
            {
                LogService.Info($"WebView2 Proxy Setup - Proxy not used. URI: {DirectoryService.LoginUrl}");
                return;
            }

            builder.Append(" --proxy-server=\"http://");

            if (!string.IsNullOrEmpty(ConnectionProvider.NetworkCredential.UserName) && !string.IsNullOrEmpty(ConnectionProvider.NetworkCredential.Password))
            {
                builder.Append(ConnectionProvider.NetworkCredential.UserName);
                builder.Append(":");
                builder.Append(ConnectionProvider.NetworkCredential.Password);
                builder.Append("@");
            }
            
            builder.Append(proxyUri.Host);
            builder.Append(":");
            builder.Append(proxyUri.Port);
            builder.Append("\"");

            if (!string.IsNullOrEmpty(ApplicationSettingsCacheService.LoginSettings.CefProxyBypassList))
            {
                builder.Append(" --proxy-bypass-list=\"");
                builder.Append(ApplicationSettingsCacheService.LoginSettings.CefProxyBypassList);
                builder.Append("\"");
            }

            LogService.Info($"WebView2 Proxy Setup - Host:{proxyUri.Host}, Port:{proxyUri.Port}, ByPassList {ApplicationSettingsCacheService.LoginSettings.CefProxyBypassList}");
        }
        
        /// <summary>
        /// Stops early, leaving a message in BusyText, when the login URL is blank or the WebView2
        /// runtime is missing. Otherwise it starts the container and places its element in the
        /// Border before setup. The login result then decides whether the view stays busy with an
        /// error message or is cleared.
        /// </summary>
        private async Task StartEnhancedDirectory()
        {         
            if (string.IsNullOrWhiteSpace(DirectoryService.LoginUrl))
            {
                LogService.Warn("Directory is enabled but a null value is received from BE for the enhancedDirectoryApp endpoint, Directory will not be available");
                _enhancedDirectoryViewModel.BusyText = "Directory is unavailable. If this persists please contact support.";
                return;
            }

            if (!WebView2Check.IsWebView2RuntimeInstalled(out string activeVersion))
            {
                _enhancedDirectoryViewModel.BusyText = "Directory is unavailable because the WebView2 component is not installed on your system. Please contact support.";
                return;
            }
         
            EnhancedDirectoryContainer.Start();
            AssociatedObject.Child = WebView2Element;
            await WebView2ComponentSetupForEnhancedDirectory();

            if (!await ConnectToDirectory())
            {
                // IsBusy stays true so the view keeps showing the message instead of the browser.
                _enhancedDirectoryViewModel.IsBusy = true;
                _enhancedDirectoryViewModel.BusyText = "It is not possible to connect to Directory. If this persists please contact support.";
                return;
            }

            _enhancedDirectoryViewModel.IsBusy = false;
            _enhancedDirectoryViewModel.BusyText = string.Empty;
        }                     
    }
}
