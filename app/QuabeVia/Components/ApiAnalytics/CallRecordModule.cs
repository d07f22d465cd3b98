/*
 * Registers the call-record components in the dependency container, all as single shared
 * instances. Most are type-to-interface registrations, several of them marked AutoActivate. The
 * five ICallRecordService implementations are instead registered through the Prism container
 * registry under string names, one per CallRecordType value.
 */
using C9CallTypes.CloudDialTone.ActivityRecord;
using C9CallTypes.Hoot.ActivityRecord;
using C9CallTypes.Intercom.ActivityRecord;
using C9CallTypes.Pbx.ActivityRecord;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.MediaLogUpload;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Prism.Ioc;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CallRecordModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<CallRecordHttpClient>().As<ICallRecordHttpClient>().SingleInstance().AutoActivate();
            builder.RegisterType<CallRecordUploadRetryService>().As<ICallRecordUploadRetryService>().SingleInstance().AutoActivate();
            builder.RegisterType<RecordingMetadataService>().As<IRecordingMetadataService>().SingleInstance();

            // Each name is the enum member's ToString text, so a lookup must use the same
            // CallRecordType name, and renaming a member changes its key.
            builder.ContainerRegistry.RegisterSingleton<ICallRecordService, ShoutRingDownCallRecordService>(CallRecordType.ShoutDown.ToString());
            builder.ContainerRegistry.RegisterSingleton<ICallRecordService, PbxCallRecordService>(CallRecordType.Pbx.ToString());
            builder.ContainerRegistry.RegisterSingleton<ICallRecordService, IntercomCallRecordService>(CallRecordType.Intercom.ToString());
            builder.ContainerRegistry.RegisterSingleton<ICallRecordService, HootCallRecordService>(CallRecordType.Hoot.ToString());
            builder.ContainerRegistry.RegisterSingleton<ICallRecordService, CdtCallRecordService>(CallRecordType.CloudDialTone.ToString());

            builder.RegisterType<CallRecordNotificationService>().As<ICallRecordNotificationService>().SingleInstance().AutoActivate();
            // This registration only builds the janitor; its cleanup loop starts when Initialize
            // is called with a recording path.
            builder.RegisterType<CallRecordJanitor>().As<ICallRecordJanitor>().SingleInstance().AutoActivate();
            builder.RegisterType<CallRecordServiceStrategy>().As<ICallRecordServiceStrategy>().SingleInstance();
            builder.RegisterType<CallRecordReconciliationService>().As<ICallRecordReconciliationService>().SingleInstance();
        }
    }
}
