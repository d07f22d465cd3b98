/*
 * Registers the application's shared services into the container through the builder host, most of
 * them as one singleton per interface, and also defines the names of the UI regions. Load runs a
 * fixed sequence in which each RegisterType call creates a builder, As sets the interface, and
 * SingleInstance performs the Unity registration. Each RegisterModule call resolves a nested
 * module from the service locator and passes it this same host, so that module's registrations run
 * in place. Two services are also added to the host's shared auto-activate list, and AutoActivate
 * returns nothing, so it has to end its chain.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.FileDownload;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.MediaLogUpload;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.NPS;
using DrameNix.Common.Components.Performance;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.Timers;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.ProductType;
using DrameNix.Common.Qos;
using DrameNix.Contracts.Common;
using Unity;

namespace DrameNix.Common
{
    /// <summary>
    /// Registers the shared services; almost all are singletons bound to their interface.
    /// </summary>
    public class CommonModule : IC9ServiceModule
    {
        /// <summary>
        /// Each RegisterType call creates a new builder, but every builder writes to the host's one
        /// registry and auto-activate list. So all registrations here land in a single container,
        /// and Load keeps no state of its own.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            // Every chain must call As before SingleInstance, because SingleInstance throws
            // InvalidOperationException when no interface has been set. Calling SingleInstance on
            // a builder created with RegisterInstance also throws.
            builder.RegisterType<UserInfoCacheService>().As<IUserInfoCacheService>().SingleInstance();
            builder.RegisterType<ConnectionProvider>().As<IConnectionProvider>().SingleInstance();
            builder.RegisterType<DatabaseQueueManager>().As<IDatabaseQueueManager>().SingleInstance();
            builder.RegisterType<RecordingQueueDatabaseManager>().As<IRecordingQueueDatabaseManager>().SingleInstance();
            builder.RegisterType<StatusResponseValidator>().As<IStatusResponseValidator>().SingleInstance();
            // Nested modules are loaded in place, so their registrations fall at this point in the
            // order.
            builder.RegisterModule<UserPreferenceModule>();
            builder.RegisterType<RestCallErrorLogManager>().As<IRestCallErrorLogManager>().SingleInstance();
            builder.RegisterType<RateLimitService>().As<IRateLimitService>().SingleInstance();
            builder.RegisterType<RestCallService>().As<IRestCallService>().SingleInstance();
            builder.RegisterType<ProtobufService>().As<IProtobufService>().SingleInstance();
            builder.RegisterType<TimerFactory>().As<ITimerFactory>().SingleInstance();
            builder.RegisterModule<ApplicationConfigurationModule>();
            // One ready-made factory object is registered; no lifetime call follows because the
            // instance itself is the registration.
            builder.RegisterInstance(new TplTaskFactory()).As<ITaskFactory>();
            builder.RegisterModule<ActivityRecordModule>();
            // The media log services below are each registered as a singleton. So the service,
            // uploader and archive factory are each one shared object wherever they are injected.
            builder.RegisterType<MediaLogService>().As<IMediaLogService>().SingleInstance();
            builder.RegisterType<MediaLogUploader>().As<IMediaLogUploader>().SingleInstance();
            builder.RegisterType<MediaLogArchiveFactory>().As<IMediaLogArchiveFactory>().SingleInstance();
            builder.RegisterType<LogFileUploadService>().As<DrameNix.Contracts.ILogFileUploadService>().SingleInstance();
            // Both archivers implement the same interface, so they are told apart by name; each
            // name is the class name.
            builder.RegisterType<MediaLogArchiveStandard>().As<IMediaLogArchiver>().SingleInstanceNamed(nameof(MediaLogArchiveStandard));
            builder.RegisterType<MediaLogArchiverWorkInOffice>().As<IMediaLogArchiver>().SingleInstanceNamed(nameof(MediaLogArchiverWorkInOffice));
            builder.RegisterType<FileDownloadService>().As<IFileDownloadService>().SingleInstance();
            builder.RegisterType<DeviceExclusivityService>().As<IDeviceExclusivityService>().SingleInstance();
            // AutoActivate adds this interface to the auto-activate list.
            builder.RegisterType<NetworkConnectivityService>().As<INetworkConnectivityService>().SingleInstance().AutoActivate();
            // This non-generic ITaskService is a different interface type to Unity than the open
            // generic ITaskService<> registered below. The two registrations therefore do not
            // replace each other.
            builder.RegisterType<TaskService>().As<ITaskService>().SingleInstance();
            // Open generic registration, so any closed ITaskService<T> resolves to the matching
            // TaskService<T>.
            builder.RegisterType(typeof(TaskService<>)).As(typeof(ITaskService<>)).SingleInstance();
            builder.RegisterType<WarningToneService>().As<IWarningToneService>().SingleInstance();
            builder.RegisterType<ConcurrentActionQueueFactory>().As<IConcurrentActionQueueFactory>().SingleInstance();
            builder.RegisterType<ConnectionCountController>().As<IConnectionCountController>().SingleInstance();
            builder.RegisterType<QosRepository>().As<IQosRepository>().SingleInstance();
            builder.RegisterType<RingtoneService>().As<IRingtoneService>().SingleInstance();
            builder.RegisterType<RecordingLocationService>().As<IRecordingLocationService>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();
            // View models are also registered as singletons, so every consumer that resolves
            // INotificationViewModel or INpsViewModel gets the same object and shares its state.
            builder.RegisterType<NotificationViewModel>().As<INotificationViewModel>().SingleInstance();
            builder.RegisterType<NpsService>().As<INpsService>().SingleInstance();
            builder.RegisterType<NpsViewModel>().As<INpsViewModel>().SingleInstance();
            builder.RegisterType<FunctionService>().As<IFunctionService>().SingleInstance();
            builder.RegisterType<FunctionKeyService>().As<IFunctionKeyService>().SingleInstance();
            builder.RegisterType<TraderProductTypeFactory>().As<ITraderProductTypeFactory>().SingleInstance();
            builder.RegisterType<TraderProductTypeService>().As<ITraderProductTypeService>().SingleInstance();
            // AutoActivate adds this interface to the auto-activate list.
            builder.RegisterType<PerformanceGauge>().As<IPerformanceGauge>().SingleInstance().AutoActivate();
        }
    }

    /// <summary>
    /// Region names equal their field names, e.g. MainRegion is "MainRegion".
    /// </summary>
    public class RegionName
    {
        /// <summary>
        /// nameof is fixed at compile time, so renaming one of these fields also changes the region
        /// string that any lookup by that name depends on.
        /// </summary>
        public static string MainRegion = nameof(MainRegion);
        public static string WorkingRegion = nameof(WorkingRegion);
        public static string RightFlyoutRegion = nameof(RightFlyoutRegion);
    }
}
