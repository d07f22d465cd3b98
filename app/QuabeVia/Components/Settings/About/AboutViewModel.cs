using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using C9CallTypes.Pbx.Services.SipServices;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Events;
using C9Theme;
using C9CloudHub.Contracts.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace QuabeVia.Components.Settings.About
{
    [ExcludeFromCodeCoverage]
    public class AboutViewModel : BindableBase, IAboutViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private readonly IProcessorManager _processorManager;
        private readonly IEnvironmentService _environmentService;
        private readonly IAssemblyService _assemblyService;
        private string _sipStackVersion;

        public AboutViewModel(IEventAggregator eventAggregator, IProcessorManager processorManager, IRegionManager regionManager, IEnvironmentService environmentService, IAssemblyService assemblyService, ICloudHubService cloudHubService)
        {
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _processorManager = processorManager;
            _assemblyService = assemblyService;
            CloudHubService = cloudHubService;
            Copyright = _assemblyService.GetCopyright();
            Company = _assemblyService.GetCompany();
            PreviousCommand = new DelegateCommand(OnPrevious);
            CloseFlyoutCommand = new DelegateCommand(OnCloseFlyout);
            _environmentService = environmentService;
            // Raising the change lets the binding read SipStackVersion again after load, when the
            // phone component may be ready.
            LoadedCommand = new DelegateCommand<object>(a =>
            {
                RaisePropertyChanged(nameof(SipStackVersion));
            });
        }
        public ICloudHubService CloudHubService { get; }

        public ICommand PreviousCommand { get; set; }
        public ICommand CloseFlyoutCommand { get; set; }
        public ICommand LoadedCommand { get;}

        public ICommand KeyDownCommand { get; }

        public string QuabeViaVersion => _assemblyService.GetAssemblyVersion();

        public string QuabeViaVersionTitle
        {
            get
            {
                switch (_environmentService.Environment)
                {
                    case Env.Development:
                    case Env.Release:
                        var assemblyVersion = _assemblyService.GetAssemblyVersionObject();
                        return string.Format("{0}.{1}.{2}.{3}", assemblyVersion.Major, assemblyVersion.Minor , assemblyVersion.Build, assemblyVersion.Revision);
                    default:
                        var assemblyVersionNextGen = _assemblyService.GetAssemblyVersionObject();
                        return string.Format("{0}.{1}.{2}{3}", assemblyVersionNextGen.Major, assemblyVersionNextGen.Minor, assemblyVersionNextGen.Build, _assemblyService.GetInstallTypeSuffix());
                }
            }
        }
        
        /// <summary>
        /// Development and Release show the informational version. Other environments show the
        /// build version object as text.
        /// </summary>
        public string BuildNumber
        {
            get
            {
                switch (_environmentService.Environment)
                {
                    case Env.Development:
                    case Env.Release:
                        return _assemblyService.GetBuildInformationalVersion();
                    default:
                        return _assemblyService.GetBuildVersionObject().ToString();
                }
            }
        }

        public string NativeAppBridgeVersion => _assemblyService.GetNativeAppBridgeVersion();
       
        /// <summary>
        /// Reads lazily and caches only a non-empty result, so a null or empty result is fetched
        /// again on the next read.
        /// </summary>
        public string SipStackVersion
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_sipStackVersion))
                    {
                        // If CAbtoPhoneClass is null, the whole chain short-circuits and the
                        // property returns null. Otherwise the three fixed labels are removed and
                        // the leftover spaces trimmed.
                        _sipStackVersion = _processorManager.CAbtoPhoneClass?.RetrieveVersion().Replace("ABTO SIP SDK", string.Empty).Replace("Dalmemex", string.Empty).Replace("WASAPI", string.Empty).Trim();
                    }
                    return _sipStackVersion;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        public string Copyright { get; }
        public string Company { get; }

        private void OnCloseFlyout()
        {
            // Publishes CloseFlyout with FlyoutLocation.Right so the right-hand flyout closes.
            _eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Right);
        }

        private void OnPrevious()
        {
        }

    }
}
