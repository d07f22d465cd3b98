// Stands in for the button board service's constructor, which no part holds: it takes what the
// fields and properties of ButtonBoardService.cs read (the action queue from the synchronizer, as
// UsbServiceNew does), gives the USB service its board service, resolves the stores and the master
// volume lazily from the container, and subscribes the handlers that the class holds (USB device
// changes, the PBX exclusive-mode error, power mode changes, which Dispose unsubscribes).
using System;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Contracts.Services.Usb;
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Events;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;

namespace C9ButtonBoard.Wpf.Services
{
    public partial class ButtonBoardService
    {
        public ButtonBoardService(ILogService logService, IUsbServiceNew usbServiceNew, IButtonBoardCacheGenerator buttonBoardCacheGenerator,
                                  IVirtualButtonBoardService virtualButtonBoardService,
                                  IContainerProvider containerProvider, INotificationService notificationService, IDndService dndService,
                                  ITraderProductTypeService productTypeService, IButtonBoardMappingService mappingService, IButtonStateService stateService,
                                  IButtonBoardButtonStorage storage, IPbxButtonBoardLocationCalculator pbxCalculator, IFloatServiceNew floatService,
                                  IButtonBoardModeFactory factory, IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService,
                                  IExtensionInfoCacheService extensionInfoCacheService, IDesktopSettingsService desktopSettingsService,
                                  IAudioDeviceManager audioDeviceManager, IButtonBoardSynchronizer buttonBoardSynchronizer, IEventAggregator eventAggregator,
                                  IPbxStartManager pbxStartManager, ITaskFactory taskFactory, IBroadcastService broadcastService)
        {
            _logService = logService;
            _usbServiceNew = usbServiceNew;
            // The USB service is given this instance as its board context right after its own
            // field is set.
            _usbServiceNew.InitializeContext(this);
            _buttonBoardCacheGenerator = buttonBoardCacheGenerator;
            // Each instance creates its own lock object, so locking on it never contends with
            // another service instance.
            _locker = new object();
            // The queue is read once from the synchronizer rather than created here, so this
            // service keeps whatever instance that property returned at construction.
            _concurrentActionPriorityQueue = buttonBoardSynchronizer.ConcurrentActionPriorityQueue;
            _virtualButtonBoardService = virtualButtonBoardService;
            _containerProvider = containerProvider;
            _notificationService = notificationService;
            DndService = dndService;
            ProductTypeService = productTypeService;
            MappingService = mappingService;
            StateService = stateService;
            Storage = storage;
            PbxCalculator = pbxCalculator;
            FloatService = floatService;
            Factory = factory;
            UserPreferenceCacheService = userPreferenceCacheService;
            UserInfoCacheService = userInfoCacheService;
            ExtensionInfoCacheService = extensionInfoCacheService;
            DesktopSettingsService = desktopSettingsService;
            AudioDeviceManager = audioDeviceManager;
            ButtonBoardSynchronizer = buttonBoardSynchronizer;
            EventAggregator = eventAggregator;
            PbxStartManager = pbxStartManager;
            TaskFactory = taskFactory;
            BroadcastService = broadcastService;

            // These lambdas use _containerProvider, which is assigned above. The default Lazy<T>
            // constructor uses ExecutionAndPublication mode, so concurrent first reads resolve the
            // service only once. Resolution is put off until first use, so these services need not
            // be resolvable while this constructor runs.
            ButtonStore = new Lazy<IButtonStore>(() => _containerProvider.Resolve<IButtonStore>());
            GroupStore = new Lazy<IGroupStore>(() => _containerProvider.Resolve<IGroupStore>());
            _masterVolumeController = new Lazy<IMasterVolumeController>(() => _containerProvider.Resolve<IMasterVolumeController>());

            // Prism's Subscribe, called without keepSubscriberReferenceAlive, keeps only a weak
            // reference to the handler's target. With the default PublisherThread option the
            // handlers run on the thread that publishes.
            EventAggregator.GetEvent<UsbDeviceChanged>().Subscribe(OnUsbDeviceChanged);
            EventAggregator.GetEvent<PbxExclusiveModeError>().Subscribe(OnPbxExclusiveModeError);
            // SystemEvents is static, so this subscription keeps the service reachable until the
            // handler is removed again.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }
    }
}
