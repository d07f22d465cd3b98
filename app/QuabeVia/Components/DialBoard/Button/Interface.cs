using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Authentication.LoginServices;
using MineTra.Contracts;
using QuabeVia.Components.DialBoard;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DalbeDex.Common.Models;
using DrameNix.Contracts;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Contracts.ActivityRecord;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Unknown is first, so it is value 0 and therefore default(CallEnder).
    /// </summary>
    public enum CallEnder
    {
        Unknown,
        User,
        FarEnd,
    }

    public interface IButtonFactory
    {
        void CreateAndSetupButtons();

        ButtonViewModel CreateAndSetupButton(ButtonArr button);

        /// <summary>
        /// Only the button, direction and note are required. When omitted, users is null, device is
        /// AudioDeviceTarget.None and rejoinMode is None, which is the plain non-rejoin case.
        /// </summary>
        IDynamicGroupIntercomViewModel CreateGroupDynamicIntercom(
            ButtonArr button, bool isOutgoing, string note,
            ICollection<IDynamicIntercomUser> users = null, AudioDeviceTarget device = AudioDeviceTarget.None,
            RejoinDynamicGroupIntercomMode rejoinMode = RejoinDynamicGroupIntercomMode.None);

        ISipDynamicIntercomViewModel CreateSipDynamicIntercom(ButtonArr button, bool isOutgoing,
            ISipIntercomCallInfo callInfo);
    }

    public interface IDynamicIntercom : IDisposable
    {
        bool IsOutgoing { get; set; }

        void BeginSelfDestruct();
    }

    public interface IIgnorable
    {
        void IgnoreCallFromPopup(string c9Ref);
    }

    public interface IPendingButton : IPendingAware, IUiButtonPressAware, IMultiActionSearchToggle, ISearchResult,
        IIdSpecific, IDisposable, INotifiable, ICallType, IDialPadItem, INotifyPropertyChanged
    {
        IInvitationConnection Connection { get; }

        Task<ButtonArr> MakeButton(UserInfo userInfo, IPage page);
    }

    public interface ISipDynamicIntercom : IConnectionUnderlying, IIdSpecific, ICallType
    {
        ISipIntercomCallInfo Request { get; set; }
    }

    // Older copy of app/C9CallTypes/Intercom/Contracts/ISipDynamicIntercomSpeedDialModel.cs (C9CallTypes.Intercom.Contracts), which is built.
#if false
    public interface ISipDynamicIntercomSpeedDialModel : IPendingAware, IUiButtonPressAware, IMultiActionSearchToggle,
        ISearchResult, IIdSpecific, IDisposable, INotifiable, ICallType, IDialPadItem, INotifyPropertyChanged
    {
        DynamicIntercomUser User { get; }

        string Number { get; set; }

        SipDynamicIntercomViewModel Linked { get; set; }

        IAudioDeviceManager AudioDeviceManager { get; }

        bool IsRequesting { get; set; }

        IDynamicIntercomService DynamicIntercomService { get; }

        ISipIntercomCallInfo Request { get; set; }

        void Link(SipDynamicIntercomViewModel sipIntercomViewModel);

        void UnLink();
    }
#endif

    /// <summary>
    /// Declared order gives LeftSpeaker = 0, CenterSpeaker = 1 and RightSpeaker = 2. Reordering
    /// would change any stored numeric values.
    /// </summary>
    public enum PositionalAudio
    {
        LeftSpeaker,
        CenterSpeaker,
        RightSpeaker,
    }

    /// <summary>
    /// None is value 0, the default. Incoming and Connected name the state a group intercom is
    /// rejoined in.
    /// </summary>
    public enum RejoinDynamicGroupIntercomMode
    {
        None,
        Incoming,
        Connected,
        No,
        Device,
        IncomingOrOutgoing,
    }
}

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public interface ISettings
    {
        bool CanSave { get; }

        bool CanClose { get; }

        Task Save();

        void RevertLabel();
    }

    /// <summary>
    /// Order fixes the numeric values, AlphaNumeric = 0 through AlphaNumericWhiteSpaceSpecialChars
    /// = 3.
    /// </summary>
    public enum ValidationType
    {
        AlphaNumeric,
        AlphaNumericWhiteSpace,
        AllowedSpecialChars,
        AlphaNumericWhiteSpaceSpecialChars
    }
}

namespace QuabeVia.Components.DialBoard.SoParsing
{
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.DialPadState.Models;
    using C9StateMachine;
    using ButtonViewModel = DialBoard.Button.ButtonViewModel;

    /// <summary>
    /// T, M and S are contravariant, so a generator written for a base state, recordable or change
    /// type can be assigned where a more derived one is expected.
    /// </summary>
    public interface IActivityRecordGenerator<in T, in M, in S> where T : IConnectionState
        where M : IActivityRecordable
    {
        void GenerateActivityRecord(AudioDeviceTarget currentDevice, AudioDeviceTarget previousDevice,
            SocketObject currentSocketObject, SocketObject previousSocketObject, T previousState,
            string recordingFileName, S stateChange, M activityRecordable);

        void WaveFileRollOver(M activityRecordable, T state, AudioDeviceTarget audioDeviceTarget,
            string recordingFile, SocketObject socketObject, bool isMultiChannelRecording);

        void GlobalReleased(M activityRecordable);
    }

    public interface ISoParsingService
    {
        void Parse(SocketObject socketObject, IDialPadItem item);
    }

    /// <summary>
    /// T is covariant and M contravariant, so a generator that yields a derived preconditions type
    /// from a base view model fits a variable typed for a base result and a derived model.
    /// </summary>
    public interface IStateMachinePreconditionsGenerator<out T, in M> : IStateMachinePreconditionsGenerator
    {
        T GeneratePreconditions(SocketObject so, M viewModel);
    }

    /// <summary>
    /// T is contravariant but must still be a ButtonViewModel, so a handler for ButtonViewModel can
    /// stand in for one typed to any subclass of it.
    /// </summary>
    public interface IStateMachineResultHandler<in T, in M> where T : ButtonViewModel
    {
        IDispatcherProvider DispatcherProvider { get; }

        void HandleStateMachineResult(T viewModel, M stateMachineResult, SocketObject socketObject);
    }
}

namespace QuabeVia.Components.ExtensionAppearances
{
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Components.UserPreferences;
    using Neighbor;
    using MineTra.Contracts;
    using DalbeDex.Common.Components.Services.DirectoryServices;
    using DrameNix.Common.DialPadState;
    using C9CallTypes.CloudDialTone.Wpf.Settings;
    using C9CallTypes.Pbx.Wpf.Settings;
    using DrameNix.Contracts.Contacts;

    /// <summary>
    /// None is value 0, so a newly created manager reads as having no extension mode until one is
    /// set.
    /// </summary>
    public enum ExtensionMode
    {
        None,
        CloudDialTone,
        ClickToCall
    }

    public interface IRegistrable
    {
        bool IsRegistered { get; }
    }

    public interface ISpeedDialExtensionManagerFactory
    {
        IRegistrable RegistrableService { get; }

        void OnLogin();

        DialPlanProduct OnLogoff();

        IEnumerable<ISpeedDialViewModel> SpeedDials { get; }

        IEnumerable<IAppearanceExtension<IAppearance>> Extensions { get; }

        IEnumerable<IAppearanceExtension<IAppearance>> OutboundExtensions { get; }

        void RemoveSpeedDial(string c9RefNum);

        ISpeedDialViewModel AddSpeedDial(long id);

        ExtensionMode ExtensionMode { get; set; }

        IEnumerable<string> GetOutBoundExtensions();

        void CompleteConference(IConnectionUnderlying underlying);

        void InvokeSpeedDial(ISpeedDialViewModel speedDial, AudioDeviceTarget deviceTarget,
            ICallWellDialPadButtonPad buttonpad);

        /// <summary>
        /// Unlike the other overload, device and button pad are optional here. A null deviceTarget
        /// leaves the device unspecified, which is not the same as passing None.
        /// </summary>
        void InvokeSpeedDial(IContactInfo contact, AudioDeviceTarget? deviceTarget = null,
            ICallWellDialPadButtonPad buttonpad = null);

        IAppearanceExtension<IAppearance> GetDefaultRegisteredExtension();

        /// <summary>
        /// privacy and recordingOnDemand are nullable, so null can be passed as a third state apart
        /// from true or false. boxOn defaults to false.
        /// </summary>
        void InvokeNumber(AudioDeviceTarget deviceTarget, IAppearanceExtension<IAppearance> extension,
            string phoneNumber,
            string preferredAppearance, bool? privacy, bool? recordingOnDemand, bool boxOn = false);

        void SendTone(IConnectionUnderlying underlying, string toneString);

        IConnectionUnderlying GetConnectionForDialToneOnDevice(AudioDeviceTarget deviceTarget);

        System.Collections.ObjectModel.ObservableCollection<DrameNix.Common.DialPadState.CallConnections.IConnection>
            GetDialPadConnections(
                IList<DrameNix.Common.DialPadState.CallConnections.IConnection> connections,
                AudioDeviceTarget target);

        void AcceptCallAsync(string callId);
        void SilenceCall(string callId);
    }

    public interface ISpeedDialExtensionManager<TM, TN> : IRegistrable
        where TM : ISpeedDialViewModel
        where TN : IAppearanceExtension<IAppearance>
    {
        /// <summary>
        /// ObservableCollection, so bound views are notified when speed dials are added or removed.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<TM> SpeedDials { get; }

        IList<TN> Extensions { get; }

        IEnumerable<TN> OutboundExtensions { get; }

        void OnLogin();

        void OnLogoff();

        void RemoveSpeedDial(string c9RefNum);
    }

    public interface ISpeedDialViewModel : IActivityDialPadItem
    {
        DrameNix.Contracts.Contacts.IContactInfo Contact { get; }

        void ApplySettings(DrameNix.Contracts.Contacts.IContactInfo contact);

        bool IsBoxedOn { get; set; }
    }
}

namespace QuabeVia.Components.GlobalSearch
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using DalbeDex.Common.Models;
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Common.Controls.Dialog;
    using DrameNix.Common.DynamicIntercom;
    using DrameNix.Common.Models.Groups;
    using DrameNix.Contracts;

    public enum GlobalSearchBannerType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Header and Banner sit alongside the result kinds, so a single result list can hold section
    /// headers and banners mixed with results. IGlobalSearchItem.Selectable tells the ones that can
    /// be selected apart from the rest.
    /// </summary>
    public enum GlobalSearchItemType
    {
        Header,
        Recent,
        Banner,
        ShoutDown,
        RingDown,
        Intercom,
        BroadcastGroup,
        Hoot,
        TvAudio,
        SpeedDial,
        Extension,
        BoxOn,
        Connection,
        DynamicIntercom,
        Contact,
        CommunityUser,
        CommunityGroup,
        OpenEnhancedDirectorySearch,
        // The extension result (033) tells a registered extension from an unregistered one.
        PbxExtension = Extension,
        BroadcastExtension = Extension,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        PendingOpenLine = OpenEnhancedDirectorySearch + 1,
        PendingOneToOne,
        PendingIntercom,
        PendingSpeedDial,
        RingDownChannel,
        RingDownContact,
        AudioBroadcastChannel,
        IntercomContact,
        GroupBroadcastContact,
        NoMessageHootChannel,
        AnnounceContact,
        PbxContact,
        CloudDialToneContact,
        CloudDialToneSpeedDial,
        ButtonBoard
    }

    public interface IGlobalSearchButtonItem : IGlobalSearchItem
    {
        string Header { get; }
        string Footer { get; }
        ICommand ExecuteActionCommand { get; }
        bool CanExecuteAction { get; }
        bool ShouldDisplayActionButton { get; }
        bool AppearOffLine { get; }
        string ActionButtonText { get; }
        string C9Ref { get; }
    }

    public interface IGlobalSearchCommunityItem : IGlobalSearchItem
    {
        string FirmName { get; }
        string Location { get; }
        string Initials { get; }
        bool IsInternal { get; }
        string Footer { get; }
        string ActionText { get; }
        bool CanExecuteAction { get; }
        ICommand ExecuteActionCommand { get; }
    }

    public interface IGlobalSearchItem
    {
        bool Selectable { get; }

        bool IsSelected { get; set; }

        GlobalSearchItemType ItemType { get; }
    }

    public interface IGlobalSearchItemFactory
    {
        IGlobalSearchItem CreateGlobalSearchButtonItem(object underlying,
            IPage page,
            IClosable closable,
            ILogService logService,
            CancellationTokenSource cancellationTokenSource);

        IGlobalSearchItem CreateGlobalSearchDynamicIntercomItem(
            IDynamicIntercomUser user,
            IClosable closable,
            CancellationTokenSource cancellationTokenSource);

        IGlobalSearchItem CreateGlobalSearchContactItem(ContactInfo contact, IClosable closable);

        IGlobalSearchItem CreateGlobalSearchCommunityUserItem(CommunitySearchModels.CommunityUserDto underlying,
            IClosable closable, List<Group> selfGroups, LoginInfo userInfo);

        IGlobalSearchItem CreateGlobalSearchCommunityGroupItem(LoginInfo userInfo, IClosable closable,
            List<Group> selfGroups, CommunitySearchModels.CommunityGroupDto underlying);
    }

    /// <summary>
    /// T is covariant, so an item over a derived underlying type can be used as
    /// IGlobalSearchItem&lt;object&gt; or any other base of T.
    /// </summary>
    public interface IGlobalSearchItem<out T> : IGlobalSearchItem
    {
        T Underlying { get; }
    }
}

namespace QuabeVia.Components.Pbx
{
    using System.Windows.Input;
    using C9CallTypes.Pbx.Contracts;
    using C9CallTypes.Pbx.Contracts.Services.CallManager;
    using C9CallTypes.Pbx.Services.PbxServices;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Pbx;

    public interface IPbxDialPadItem : IDialPadItem
    {
        IPbxManager PbxManager { get; }
        ICallModel CallModel { get; set; }
        ICommand VolumeRefreshedCommand { get; }
        ICommand TogglePrivacyCommand { get; }
    }

    public interface IPbxExtensionAppearanceViewModel : IAppearance<IPbxExtensionViewModel>, IPbxDialPadItem,
        IActivityDialPadItem, IPaginationAware
    {
        bool DeviceNotified { get; }
        int RingVolumeBuffer { get; set; }

        int AppearanceVolume { get; set; }

        void UpdateAppearanceVolume(int value);

        ICommand MuteRingVolume { get; }

        ICommand MaxRingVolume { get; }

        ICommand ShowAdvancedSettingsCommand { get; }

        ICommand SaveVolumeCommand { get; }

        void RefreshState();

        void UpdateActivitiesOnFloat();

        bool IsPrivacyOn { get; }
        bool OwnAppearance { get; }

        IPbxStartManager PbxStartManager { get; }
    }
}
