/*
 * Registers the activity-record and call-record services, together with the compliance
 * expected-recording service, with the dependency builder. Each concrete type is bound to one
 * interface as a single shared instance and marked for auto-activation.
 */
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class ActivityRecordModule : IC9ServiceModule
    {
        /// <summary>
        /// Consumers must ask for the interface named here to receive the shared instance, since no
        /// type is registered as itself.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<DbActivityRecordService>().As<IDbActivityRecordService>().SingleInstance().AutoActivate();
            builder.RegisterType<ActivityRecordService>().As<IActivityRecordStringService>().SingleInstance().AutoActivate();
            builder.RegisterType<CallRecordManager>().As<ICallRecordManager>().SingleInstance().AutoActivate();
            builder.RegisterType<DbCallRecordService>().As<IDbCallRecordService>().SingleInstance().AutoActivate();
            builder.RegisterType<SanitiseCallRecordService>().As<ISanitiseCallRecordService>().SingleInstance().AutoActivate();
            builder.RegisterType<ActivityRecordUploadService>().As<IActivityRecordUploadService>().SingleInstance().AutoActivate();
			builder.RegisterType<DrameNix.Common.Compliance.ComplianceExpectedRecordingService>().As<DrameNix.Common.Compliance.IComplianceExpectedRecordingService>().SingleInstance().AutoActivate();
		}
    }
}
