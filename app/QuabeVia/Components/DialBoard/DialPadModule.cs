/*
 * Registers the dial pad's services, stores, view models, connection strategies, remote handlers,
 * status uploaders, state-machine helpers, click modes and compliance services with the dependency
 * container when Load is called. Most types go through the builder's fluent calls as single
 * instances behind an interface. The four dial pad view models go straight into the underlying
 * Unity container with a per-resolve lifetime. The click modes go through the Prism registry as
 * named singletons. The connection strategies and the shout-down remote handler share an interface
 * and are told apart by name. The module itself holds no state; it only describes how each type is
 * built and shared.
 */
using DrameNix.Common;
using DrameNix.Common.Compliance;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.NetStandard;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts.ActivityRecord;
using DrameNix.Contracts.SoParsing;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.DialBoard.SoParsing;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using C9CallTypes.AudioBroadcast;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.RemoteControl;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.Group.Connection;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Group.Services;
using C9CallTypes.Hoot;
using C9CallTypes.Hoot.ActivityRecord;
using C9CallTypes.Hoot.SoParsing;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.Compliance;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Services;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.RingDown;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.ShoutDown;
using C9CallTypes.ShoutDown.Compliance;
using C9CallTypes.ShoutDown.Connection;
using C9CallTypes.ShoutDown.Contracts;
using C9CallTypes.ShoutDown.RemoteControl;
using C9CallTypes.ShoutDown.Utility;
using C9StateMachine;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Implements IC9ServiceModule so the host can hand it a builder; the class keeps no fields, so
    /// all its effect lies in the registrations Load makes.
    /// </summary>
    public class DialPadModule : IC9ServiceModule
    {
        #region IC9ServiceModule Members

        /// <summary>
        /// Uses the builder in two ways: its fluent RegisterType chain, and its ContainerRegistry,
        /// which reaches the Prism registry and, through GetContainer, the Unity container beneath
        /// it.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            // AutoActivate creates the singleton at container build time instead of on first
            // request.
            builder.RegisterType<RxTxActivityIndicatorService>().As<IRxTxActivityIndicatorService>().SingleInstance().AutoActivate();

            // Also built eagerly at container build time, not on first request.
            builder.RegisterType<RefreshLoginService>().As<IRefreshLoginService>().SingleInstance().AutoActivate();

            // Register DialPad state machine IViewModels
            builder.ContainerRegistry.GetContainer().RegisterType<ShoutDownViewModel>(new PerResolveLifetimeManager());
            // Like the line above, PerResolveLifetimeManager gives one instance per Resolve call:
            // objects built within the same resolution share it, while each later Resolve gets a
            // new one. These view models are registered by concrete class only, so they are
            // requested as themselves, not through an interface.
            builder.ContainerRegistry.GetContainer().RegisterType<RingDownViewModel>(new PerResolveLifetimeManager());
            builder.ContainerRegistry.GetContainer().RegisterType<IntercomViewModel>(new PerResolveLifetimeManager());
            builder.ContainerRegistry.GetContainer().RegisterType<SipDynamicIntercomViewModel>(new PerResolveLifetimeManager());

            // SingleInstance means one object for the container's lifetime, so any state these
            // helpers hold is shared by every component that resolves them.
            builder.RegisterType<ButtonFactory>().As<IButtonFactory>().SingleInstance();
            builder.RegisterType<SoundPlayer>().As<ISoundPlayer>().SingleInstance();
            builder.RegisterType<WaveFileExpirationManager>().As<IWaveFileExpirationManager>().SingleInstance();
            
            // Intercom and shout-down state and the connection store are single instances, so
            // every consumer that resolves them sees the same state.
            builder.RegisterType<IntercomService>().As<IIntercomService>().SingleInstance();
            builder.RegisterType<ShoutDownStateService>().As<IShoutDownStateService>().SingleInstance();
            builder.RegisterType<ConnectionStore>().As<IConnectionStore>().SingleInstance();
            
            // The PBX manager, speed dial factory and CDT extension service are likewise one
            // shared instance each.
            builder.RegisterType<PbxManager>().As<IPbxManager>().SingleInstance();
            builder.RegisterType<SpeedDialExtensionManagerFactory>().As<ISpeedDialExtensionManagerFactory>().SingleInstance();
            builder.RegisterType<CdtExtensionService>().As<ICdtExtensionService>().SingleInstance();

            // The factory resolves all strategies in its constructor, so it is a singleton and
            // builds the lookup once; strategies must be registered before it is first resolved.
            builder.RegisterType<ConnectionStrategyFactory>().As<IConnectionStrategyFactory>().SingleInstance();
            // The button and group stores are shared singletons, so all components that resolve
            // them read and change one common set of entries.
            builder.RegisterType<ButtonStore>().As<IButtonStore>().SingleInstance();
            builder.RegisterType<GroupStore>().As<IGroupStore>().SingleInstance();

            builder.RegisterType<PrivacyService>().As<IPrivacyService>().SingleInstance();
            // One instance means the RecordingOnDemandGlobalToggleEnabled flag it keeps is a
            // single value for the whole application. Its change notification reaches every
            // binding on that object.
            builder.RegisterType<RecordingOnDemandService>().As<IRecordingOnDemandService>().SingleInstance();

            builder.RegisterType<SearchHelper>().As<ISearchHelper>().SingleInstance();

            // Connection Strategies
            builder.RegisterType<C2CConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(C2CConnectionStrategy));
            // Each strategy is keyed by its class name through nameof, so renaming a class changes
            // the key it is registered under. All of them share IConnectionStrategy and differ
            // only by that name.
            builder.RegisterType<GroupConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(GroupConnectionStrategy));
            builder.RegisterType<RingDownConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(RingDownConnectionStrategy));
            // Request and response strategies are registered as separate types, each under its own
            // name, so each side is resolved on its own.
            builder.RegisterType<CdtLaConnectionRequestStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtLaConnectionRequestStrategy));
            builder.RegisterType<CdtLaConnectionResponseStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtLaConnectionResponseStrategy));
            builder.RegisterType<CdtConfTransferRequestStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtConfTransferRequestStrategy));
            builder.RegisterType<CdtConfTransferResponseStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtConfTransferResponseStrategy));
            builder.RegisterType<CdtSfuConferenceResponseStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtSfuConferenceResponseStrategy));
            builder.RegisterType<CdtActionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtActionStrategy));
            builder.RegisterType<CdtImActionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtImActionStrategy));
            builder.RegisterType<CdtUnsupervisedConfInstantMessageSendStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtUnsupervisedConfInstantMessageSendStrategy));
            builder.RegisterType<CdtUnsupervisedConfInstantMessageReceiveStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtUnsupervisedConfInstantMessageReceiveStrategy));
            builder.RegisterType<CdtUnsupervisedConferenceActionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtUnsupervisedConferenceActionStrategy));
            builder.RegisterType<CdtBoxOnConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(CdtBoxOnConnectionStrategy));
            builder.RegisterType<IntercomConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(IntercomConnectionStrategy));
            builder.RegisterType<HootConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(HootConnectionStrategy));
            builder.RegisterType<ShoutDownConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(ShoutDownConnectionStrategy));
            // The SIP intercom request and response sides follow the same split as the CDT pairs
            // above.
            builder.RegisterType<SipIntercomConnectionRequestStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(SipIntercomConnectionRequestStrategy));
            builder.RegisterType<SipIntercomConnectionResponseStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(SipIntercomConnectionResponseStrategy));
            builder.RegisterType<SipDynamicIntercomConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(SipDynamicIntercomConnectionStrategy));
            // A new strategy needs a line like these, with its own class name as the key, to be
            // registered among the named IConnectionStrategy types.
            builder.RegisterType<TvAudioConnectionStrategy>().As<IConnectionStrategy>().SingleInstanceNamed(nameof(TvAudioConnectionStrategy));

            // Remote Control
            builder.RegisterType<ShoutDownRemoteHandler>().As<IRemoteControlHandler>().SingleInstanceNamed(nameof(ShoutDownRemoteHandler));
            // Unlike the shout-down handler this uses its own interface, so it is resolved
            // directly rather than among the named IRemoteControlHandler set.
            builder.RegisterType<CdtRemoteHandler>().As<IDialToneRemoteHandler>().SingleInstance();

            // Unlike the per-resolve view models registered above, the broadcast view model is one
            // shared instance reached through its interface.
            builder.RegisterType<BroadcastViewModel>().As<IBroadcastViewModel>().SingleInstance();

            // The generic arguments tie the uploader to a state type and a view model type;
            // consumers must ask for exactly this closed interface.
            builder.RegisterType<ShoutDownRemoteStatusUploader>().As<IStandardRemoteStatusUploader<ShoutDownState, ShoutDownViewModel>>().SingleInstance();
            // Same pattern for the CDT uploader, but with its own interface type and an appearance
            // model interface rather than a concrete view model as the second type argument.
            builder.RegisterType<CdtRemoteStatusUploader>().As<ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel>>().SingleInstance();

            // Outcall
            builder.RegisterType<SoParsingServiceLocator>().As<ISoParsingServiceLocator>().SingleInstance();

            // Register NonMultiCast Hoot state machine precondition generator
            builder.RegisterType<NonMultiCastStateMachinePreconditionsGenerator>()
                .As<IStateMachinePreconditionsGenerator<NonMultiCastHootStatePreconditions, NonMultiCastHootViewModel>>().SingleInstance();

            //Register NonMultiCast Hoot state machine state changed handler
            builder.RegisterType<NonMultiCastHootStateMachineResultHandler>()
                .As<IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange>>().SingleInstance();


            // Register NonMultiCast Hoot ActivityRecordGenerator
            builder.RegisterType<NonMultiCastHootActivityRecordGenerator>()
                .As<DrameNix.Contracts.ActivityRecord.IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange>>().SingleInstance();

            // UIClickMode
            builder.RegisterType<UIClickModeService>().As<IUIClickModeService>().SingleInstance();

            // Register temporary UIClickMode
            builder.ContainerRegistry.RegisterSingleton<IUIClickMode, UIClickModeNormal>(UIClickMode.Normal.ToString());
            // Like the line above, each click mode is keyed by the ToString name of its
            // UIClickMode member. A lookup must pass that same name, and renaming an enum member
            // changes the key.
            builder.ContainerRegistry.RegisterSingleton<IUIClickMode, UIClickModeRecordingOnDemand>(UIClickMode.RecordingOnDemand.ToString());
            builder.ContainerRegistry.RegisterSingleton<IUIClickMode, UIClickModeSilence>(UIClickMode.Silence.ToString());

            // Compliance
            builder.RegisterType<ShoutDownComplianceService>().As<IComplianceService<ShoutDownComplianceRequest, ShoutDownState>>().SingleInstance();
            // Each compliance service is registered under a closed generic that pairs its request
            // type with its state type, so a consumer must ask with both type arguments matching
            // exactly.
            builder.RegisterType<IntercomComplianceService>().As<IComplianceService<IntercomComplianceRequest, IntercomState>>().SingleInstance();
            // The listener is a plain singleton behind its own interface, not one of the generic
            // compliance services above.
            builder.RegisterType<CallComplianceListener>().As<ICallComplianceListener>().SingleInstance();
        }


        #endregion
    }
}
