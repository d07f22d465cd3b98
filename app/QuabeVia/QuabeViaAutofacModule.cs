/*
 * Wires the QuabeVia application into the dependency builder. Load first brings in the
 * authentication, common, voice recording, dial pad, cloud hub, call history, call record,
 * settings and gateway modules, then binds each concrete service to its contract. Every
 * RegisterType call here ends in SingleInstance or RegisterSingleton, so each service is built
 * once and shared by everything that resolves it. PlaybackService is the one type bound to two
 * contracts.
 */
using C9ButtonBoard.Contracts.Common;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Services;
using C9ButtonBoard.Services.Pbx;
using C9CallTypes.AudioBroadcast.Contracts;
using QuabeVia.Components.Broadcast;
using C9CallTypes.CloudDialTone.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.Intercom.ActivityRecord;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.ActivityRecord;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services;
using C9CallTypes.Intercom.Services.UserService;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.RingDown.Utility;
using C9CloudHub;
using MineTra.Contracts;
using C9RemoteContracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Compliance;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Services;
using QuabeVia.Components;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.CloudSFU;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.RemoteControl;
using QuabeVia.Components.RemoteControl.Controllers;
using QuabeVia.Components.RemoteControl.Services;
using QuabeVia.Components.Services;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Compliance;
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia
{
    public class QuabeViaAutofacModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<PbxStartManager>().As<IPbxStartManager>().SingleInstance();
            // Modules passed to RegisterModule add their own registrations to this same builder,
            // so their services are resolvable alongside the ones below.
            builder.RegisterModule<AuthenticationModule>();
            builder.RegisterModule<CommonModule>();
            builder.RegisterModule<VoiceRecordingModule>();
            builder.RegisterModule<DialPadModule>();
            builder.RegisterModule<CloudHubModule>();
            builder.RegisterModule<CallHistoryModule>();
            builder.RegisterModule<CallRecordModule>();
            builder.RegisterModule<SettingsModule>();
            // GatewayModule is written with its full namespace because MineTra.Components.Gateway
            // is not among the usings of this file.
            builder.RegisterModule<MineTra.Components.Gateway.GatewayModule>();
            // Each dynamic intercom service gets its own contract and single instance, so every
            // consumer of one of these contracts shares the same object.
            builder.RegisterType<DynamicIntercomService>().As<IDynamicIntercomService>().SingleInstance();
            builder.RegisterType<DynamicIntercomUserService>().As<IDynamicIntercomUserService>().SingleInstance();
            builder.RegisterType<DynamicIntercomRecentsService>().As<IDynamicIntercomRecentsService>().SingleInstance();
            builder.RegisterType<RingDownAttributeService>().As<IRingdownAttributeService>().SingleInstance();
            builder.RegisterType<BroadcastService>().As<IBroadcastService>().SingleInstance();
            // One playback service serves the call history and, through CommonModule's FunctionService,
            // the function keys: both interfaces map to the one singleton.
            builder.RegisterType<PlaybackService>().RegisterSingleton();
            // Two interfaces named IPlaybackService live in namespaces that are both imported
            // here. Each is written in full because the bare name would be ambiguous and fail to
            // compile.
            builder.ContainerRegistry.Register(typeof(QuabeVia.Components.IPlaybackService), typeof(PlaybackService), null);
            builder.ContainerRegistry.Register(typeof(DrameNix.Common.Components.Audio.IPlaybackService), typeof(PlaybackService), null);
            builder.RegisterType<TranscriptionService>().As<ITranscriptionService>().SingleInstance();
            builder.RegisterType<SfuService>().As<ISfuService>().SingleInstance();
            // ButtonBoardManager and PbxButtonBoardLocationCalculator are separate single
            // instances, each resolved through its own contract.
            builder.RegisterType<ButtonBoardManager>().As<IButtonBoardManager>().SingleInstance();
            builder.RegisterType<PbxButtonBoardLocationCalculator>().As<IPbxButtonBoardLocationCalculator>()
                .SingleInstance();
            builder.RegisterType<IntercomActivityRecordService>().As<C9CallTypes.Intercom.Contracts.ActivityRecord.IIntercomActivityRecordService>().SingleInstance();
            builder.RegisterType<RingDownActivityRecordService>().As<IRingDownActivityRecordService>().SingleInstance();
            builder.RegisterType<IpMonitor>().As<IIpMonitor>().SingleInstance();
            builder.RegisterType<CloudDialToneActivityRecordService>().As<ICloudDialToneActivityRecordService>()
                .SingleInstance();
            // CdtManager and CdtUnsupervisedConferenceManager are bound to different contracts, so
            // each gets its own shared instance.
            builder.RegisterType<CdtManager>().As<ICdtManager>().SingleInstance();
            builder.RegisterType<CdtUnsupervisedConferenceManager>().As<ICdtUnsupervisedConferenceManager>()
                .SingleInstance();
            builder.RegisterType<CdtInstantMessageService>().As<ICdtInstantMessageService>().SingleInstance();
            builder.RegisterType<DndService>().As<IDndService>().SingleInstance();
            // The remote control factory, manager, websocket state holder, CTI interop and
            // heartbeat services are all single instances. Every consumer that resolves
            // IRemoteControllerStateHolder therefore gets the same
            // WebsocketRemoteControllerStateHolder object.
            builder.RegisterType<RemoteControllerFactory>().As<IRemoteControllerFactory>().SingleInstance();
            builder.RegisterType<RemoteControllerManager>().As<IRemoteControllerManager>().SingleInstance();
            builder.RegisterType<WebsocketRemoteControllerStateHolder>().As<IRemoteControllerStateHolder>()
                .SingleInstance();
            builder.RegisterType<VirtualCtiRemoteControlInteropService>().As<IVirtualCtiRemoteControlInteropService>()
                .SingleInstance();
            builder.RegisterType<CtiHeartbeatService>().As<ICtiHeartbeatService>()
                .SingleInstance();
            // LogOffScheduler and LogOffSchedulerService are registered separately under their own
            // contracts, each as one shared instance.
            builder.RegisterType<LogOffScheduler>().As<ILogOffScheduler>().SingleInstance();
            builder.RegisterType<LogOffSchedulerService>().As<ILogOffSchedulerService>().SingleInstance();

            // This ComplianceManager comes from QuabeVia.Compliance, which is imported alongside
            // DrameNix.Common.Compliance.
            builder.RegisterType<ComplianceManager>().As<IComplianceManager>().SingleInstance();
        }
    }
}
