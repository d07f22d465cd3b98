/*
 * Collects the enums and string constants that name the app's buttons, call wells, displays, pages
 * and states in the Automation namespace. Most enums number their members implicitly from zero in
 * declaration order, so inserting a member shifts every later value. Several enums add alias
 * members that reuse an existing value. Both names then parse to the same value, but ToString on
 * that value returns only one of them, and which one is not guaranteed. ClassNames and Names hold
 * plain string constants, some of which repeat the same text.
 */
using System.ComponentModel;
using MineTra.Contracts;

namespace DrameNix.Common.Automation
{
    /// <summary>
    /// Members count up from None at 0, so IBusy is 5 and URing is 17. GpiActive and the members
    /// after it are new values starting at 22, not aliases of earlier ones.
    /// </summary>
    public enum ButtonState
    {
        None,
        Offline,
        Idle,
        Active,
        AllBusy,
        IBusy,
        UBusy,
        IRing,
        GRing,
        UHold,
        UConferenceHold,
        UTransferHold,
        IHold,
        AllHold,
        IConferenceHold,
        ITransferHold,
        UBusyHootShoutDownIntercom,
        URing,
        PRing,
        AllHeld,
        ActiveGroupBroadCast,
        InactiveGroupBroadCast,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        GpiActive,
        GpiInactive,
        Off,
        OffAlerting,
        OffBoxOn,
        OffCallProgress,
        OffConnecting,
        OffEmpty,
        OffHold,
        OffOnHold,
        OffOnHook,
        OffTrouble,
        On,
        OnAlerting,
        OnBoxOn,
        OnCallProgress,
        OnConnecting,
        OnEmpty,
        OnOnHold,
        OnOnHook,
        OnTrouble,
        /// <summary>
        /// Unknown is last, with value 43, so it moves whenever a member is inserted above it. The
        /// default value is None, at 0, not Unknown.
        /// </summary>
        Unknown
    }

    public enum SliderControlType
    {
        UiAutomation,
        RepeatButton,
        Keyboard,
        PointerClick,
        PointerDrag,
        MouseWheel
    }

    public static class ClassNames
    {
        public const string LoginPage = "Login";
        public const string CallHistoryPage = "CallHistoryView";
        public const string CommunityPage = "Community";
        public const string AcceptInvitation = "AcceptInvitation";
        public const string CreateInvitationCommunityPage = "CommunityInviteView";
        public const string CreateInvitationIntercomPage = "IntercomInviteView";
        public const string CreateInvitationIntercomPageGroupsList = "TreeView";
        /// <summary>
        /// Has the same text as CreateInvitationIntercomPageUser, and the two checkbox constants
        /// below also share "CheckBox", so matching on this string alone finds both group and user
        /// items.
        /// </summary>
        public const string CreateInvitationIntercomPageGroup = "TreeViewItem"; // A group in the groups list
        public const string CreateInvitationIntercomPageGroupCheckBox = "CheckBox";
        public const string CreateInvitationIntercomPageUser = "TreeViewItem"; // A user in the group
        public const string CreateInvitationIntercomPageUserCheckBox = "CheckBox";

        public const string SettingsPage = "SettingsView";
        public const string ButtonPadPage = "ButtonPad";
        public const string MessageDialogPage = "C9MessageDialog";
        public const string ContextMenuPanel = "ContextMenu";
        public const string AdvancedSettingsPage = "AdvancedSettings";
        public const string AudioDevicesSettingsPage = "AudioWizardViewNew";
        public const string LogOutSettingsPage = "ExitApplicationView";
        public const string NotificationsSettingsPage = "NotificationsView";
        /// <summary>
        /// Same text as NotificationsSettingsPage, so this constant alone cannot tell the radio
        /// button group from the page.
        /// </summary>
        public const string NotificationsSettingsPageBusyRingRadioButtonGroup = "NotificationsView";
    }

    public static class Names
    {
        public const string ButtonPadPageFavoritesPanel = "FAVORITES";
        public const string CallWellSignalButton = "CallWellSignalButton";
    }

    public enum ButtonBehaviorType
    {
        // This enum is used to specify how the button should behave when pressed
        Latching,
        Momentary
    }

    /// <summary>
    /// Unassigned takes 0 here, so Offline is 1, whereas Offline is 0 in CdtRegistrationStatus and
    /// CdtStatus; an integer cast between them changes the meaning.
    /// </summary>
    public enum LineRegistrationStatus
    {
        Unassigned,
        Offline,
        Online
    }

    /// <summary>
    /// Offline, Partial and Online match CdtStatus in both name and value, 0 to 2; only
    /// AllUnassigned, 3, has no counterpart there.
    /// </summary>
    public enum CdtRegistrationStatus
    {
        Offline,
        Partial,
        Online,
        AllUnassigned
    }

    /// <summary>
    /// Normal is a fourth value, 3, after ContinuousRing, not an alias of any earlier member.
    /// </summary>
    public enum RingCadence
    {
        NoRing,
        SingleRing,
        ContinuousRing,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        Normal
    }

    public enum CdtStatus
    {
        Offline,
        Partial,
        Online
    }

    public enum NotificationType
    {
        Simple,
        Clickable,
        MultiOptionClickableCountDown
    }

    public enum TraderWindowContentType
    {
        SplashScreenView,
        LoginView,
        MainView,
        ChangeNeighborSettingView,
        SetTouchingView
    }
    
    /// <summary>
    /// Shares many names with ButtonState but not their values: URing is 3 here and 17 there, so an
    /// integer cast between the two does not preserve the state. TransferHold, ConferenceHold and
    /// TransferPlaceHold have no ButtonState member of the same name.
    /// </summary>
    public enum CallWellState
    {
        None,
        Offline,
        Idle,
        URing,
        IHold,
        UHold,
        IRing,
        IBusy,
        AllBusy,
        PRing,
        GRing,
        UBusy,
        UBusyHootShoutDownIntercom,
        TransferHold,
        ConferenceHold,
        TransferPlaceHold,
        AllHeld,
        UTransferHold,
        UConferenceHold
    }

    /// <summary>
    /// The six base members take 0 to 5, and each alias reuses one of them. For example, Device2
    /// equals RightHandset (2) and DynamicGroupIntercomDevice1 equals LeftHandsetWithDynamic (3).
    /// Microphone (1) has no Device alias, and ToString on 0 may yield either LeftHandset or
    /// Device1.
    /// </summary>
    public enum CallWell
    {
        LeftHandset,
        Microphone,
        RightHandset,
        LeftHandsetWithDynamic,
        MicrophoneWithDynamic,
        RightHandsetWithDynamic,
        /// <summary>
        /// The names the page objects give the same call wells.
        /// </summary>
        Device1 = LeftHandset,
        Device2 = RightHandset,
        DynamicGroupIntercomDevice1 = LeftHandsetWithDynamic,
        DynamicGroupIntercomMicrophone = MicrophoneWithDynamic,
        DynamicGroupIntercomDevice2 = RightHandsetWithDynamic
    }

    public enum CallWellConferenceType
    {
        NonConference,
        Conference
    }

    /// <summary>
    /// Starts at 1 and has no zero member, so default(FunctionButton) is 0, matches no name and
    /// fails Enum.IsDefined. Left, Middle and Right repeat 1 to 3, and Center aliases MiddleButton
    /// (2).
    /// </summary>
    public enum FunctionButton
    {
        LeftButton = 1,
        MiddleButton = 2,
        RightButton = 3,
        Left = 1,
        Middle = 2,
        Right = 3,
        /// <summary>
        /// The names the page objects give the same members.
        /// </summary>
        Center = MiddleButton
    }

    /// <summary>
    /// Values are explicit, so reordering members does not renumber them. Shoutdown and Ringdown
    /// differ from ShoutDown and RingDown only in case and share their values, so a case-sensitive
    /// Enum.Parse accepts either spelling. FlexDial is 8 and MyPhone is 9. MineTra.Contracts,
    /// imported above, also declares a CallType, but inside this namespace the name binds to this
    /// enum, because the enclosing namespace's own types take precedence over using directives.
    /// </summary>
    public enum CallType
    {
        None = 0,

        ShoutDown = 1,
        Shoutdown = ShoutDown,

        RingDown = 2,
        Ringdown = RingDown,

        ClickToCall = 3,

        Intercom = 4,

        Group = 5,

        Hoot = 6,

        AudioBroadcast = 7,

        CloudDialTone = 8,

        TvAudio = 9,

        BoxOnCloudDialTone = 10,
        /// <summary>
        /// The names the audio device settings page gives the cloud dial tone and TV audio buttons.
        /// </summary>
        FlexDial = CloudDialTone,
        MyPhone = TvAudio
    }

    public enum ContactVisibility
    {
        OnlyMe,
        GroupsAndIndividuals,
        EntireFirm
    }

    public enum TraderButtonContextMenuType
    {
        AudioBroadcast,
        ButtonSelection,
        CdtBoxOn,
        CdtSpeedDial,
        CdtLineAppearance,
        CdtLineAppearancePage,
        Group,
        Hoot,
        Intercom,
        DynamicGroupIntercom,
        NonMultiCastHoot,
        PbxLineAppearance,
        PbxSpeedDial,
        RingDown,
        ShoutDown,
        ShoutListenOnly,
        SipDynamicIntercom,
        TvAudio
    }

    /// <summary>
    /// OffEmpty and OnEmpty, 18 and 19, are values separate from Empty, which is 5.
    /// </summary>
    public enum TraderButtonType
    {
        None,
        AudioBroadcast,
        CdtBoxOn,
        CdtLineAppearance,
        CdtSpeedDial,
        Empty,
        EmptyFloat,
        Group,
        Hoot,
        Intercom,
        SipDynamicIntercomSpeedDial,
        NonMultiCastHoot,
        PbxLineAppearance,
        PbxSpeedDial,
        Pending,
        RingDown,
        ShoutDown,
        TvAudio,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        OffEmpty,
        OnEmpty
    }

    public enum TraderButtonIconType
    {
        Bell,
        Intercom,
        Hoot,
        Speaker,
        SpeakerBroadcast,
        Dialpad,
        ClickToCall
    }

    /// <summary>
    /// CallGroup and every member after it take new values from 17 upward; none aliases an earlier
    /// member.
    /// </summary>
    public enum CallWellType
    {
        Idle,
        IntercomRequest,
        DynamicGroupIntercom,
        Intercom,
        RingDown,
        Pbx,
        PbxTransferConferenceLeg1,
        PbxTransferConference,
        Cdt,
        CdtUnsupervised,
        CdtAppearanceRequest,
        CdtTransferConferenceLeg1,
        CdtTransferConference,
        ShoutDown,
        CdtBoxOn,
        Group,
        NonMultiCastHoot,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        CallGroup,
        CdtConnection,
        CdtConnectionTransferOrConference,
        CdtConnectionTransferOrConferenceLeg,
        CdtPairedAppearanceUnsupervised,
        Conference,
        HootAndHollerNonMulticast,
        PbxAppearanceRequest,
        PbxConferenceOrTransfer,
        PbxConferenceOrTransferLeg,
        RecentConference,
        RingDownIntercom,
        SingleEndpointIntercom,
        SingleEndpointIntercomRequest,
        UnreliableHootAndHoller
    }

    /// <summary>
    /// The Description texts differ from the member names; for example, AutoSpeaker carries
    /// "Auto-Speaker". Enum.Parse accepts only the member names, not these texts.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReceiveCallMode
    {
        [Description("Ringing")]
        Ring,
        [Description("Auto-Speaker")]
        AutoSpeaker,
        [Description("Auto-Answer")]
        AutoAnswer
    }

    public enum TraderButtonSettingsType
    {
        CdtLineAppearance,
        CdtSpeedDial,
        Group,
        Intercom,
        Hoot,
        NonMulticastHoot,
        PbxLineAppearance,
        PbxSpeedDial,
        RingDown,
        ShoutListenOnly,
        ShoutDown,
        SipDynamicsIntercom
    }

    /// <summary>
    /// Lower and Upper are new values, 2 and 3, not aliases of the left and right stacks.
    /// </summary>
    public enum VirtualCloudHubButtonStack
    {
        LeftButtonStack,
        RightButtonStack,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        Lower,
        Upper
    }

    public enum VirtualCloudHubNavigationButton
    {
        LeftNavigationButton,
        MiddleNavigationButton,
        RightNavigationButton
    }

    /// <summary>
    /// Only two values exist here. LeftDisplay and PageDisplay are 0, and RightDisplay follows
    /// PageDisplay, so it is 0 + 1 = 1, which FavoritesDisplay, Right and Favorites reuse. A member
    /// inserted between PageDisplay and RightDisplay would shift the right-side value.
    /// </summary>
    public enum VirtualCloudHubDisplay
    {
        LeftDisplay,
        PageDisplay = LeftDisplay,
        RightDisplay,
        FavoritesDisplay = RightDisplay,
        /// <summary>
        /// The names the page objects give the same members.
        /// </summary>
        Left = LeftDisplay,
        Page = PageDisplay,
        Right = RightDisplay,
        Favorites = FavoritesDisplay
    }

    public enum VirtualCloudHubDisplayType
    {
        LogoScreen,
        Screen
    }

    public enum VirtualCloudHubDisplayButtonType
    {
        SimpleButton,
        StandardButton,
        Clear,
        HistoryButton,
        Empty
    }

    public enum VirtualCloudHubDisplayRowType
    {
        ButtonDisplayDuo,
        BlankRow,
        SimpleCallWell,
        CallWell,
        VolumeAdjust,
        VolumeRight
    }

    public enum VirtualCloudHubIconSize
    {
        None,
        Small,
        Large
    }

    public enum VirtualCloudHubIconColor
    {
        None,
        White,
        Blue,
        Red
    }

    /// <summary>
    /// OpenPadlock and ClosedPadlock reuse 20 and 21. ChevronRight follows ClosedPadlock, so
    /// numbering continues at 22 without a collision, and SpeakerLouder ends at 28. Each icon from
    /// Group to Broadcast (1 to 8) has its Muted form exactly 8 higher; for example, Hoot is 2 and
    /// HootMuted is 10.
    /// </summary>
    public enum VirtualCloudHubIconType
    {
        None,
        Group,
        Hoot,
        Intercom,
        Handset,
        Bell,
        Speaker,
        DialPad,
        Broadcast,
        GroupMuted,
        HootMuted,
        IntercomMuted,
        HandsetMuted,
        BellMuted,
        SpeakerMuted,
        DialPadMuted,
        BroadcastMuted,
        Divert,
        Star,
        SpeechBubble,
        UnlockedPadlock,
        LockedPadlock,
        OpenPadlock = UnlockedPadlock,
        ClosedPadlock = LockedPadlock,
        ChevronRight,
        ChevronLeft,
        Microphone,
        MicrophoneMuted,
        Close,
        SpeakerQuieter,
        SpeakerLouder
    }

    /// <summary>
    /// Values follow keypad order, not digits: One is 0, Star is 9, Zero is 10, and Hash and Pound
    /// are 11, so (int)key is not the digit on the key.
    /// </summary>
    public enum VirtualCloudHubDialPadKey
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Star,
        Zero,
        Hash,
        /// <summary>
        /// The names the page objects give the same members.
        /// </summary>
        Pound = Hash
    }

    public enum CommunityConnectionsPageTabs
    {
        GroupConnections,
        IntercomConnections,
        HootConnections,
        TvAudioConnections
    }

    public enum IntercomConfirmation
    {
        Intercom,
        SipDynamicIntercom
    }

    public enum PositionalAudio
    {
        LeftSpeaker,
        CenterSpeaker,
        RightSpeaker
    }

    public enum ChainablePageType
    {
        ChainablePage,
        ButtonCreationCallType,
        ButtonCreationSelfGroup,
        ButtonCreationTargetGroup,
        ButtonCreationLoadData,
        ButtonCreationConfirmation
    }

    public enum IntercomPopupCallType
    {
        NewCall,
        OngoingCall
    }

    public enum CallWellPopupType
    {
        DialTone,
        Intercom
    }

    /// <summary>
    /// Matches the first three CallWell members in both name and value, 0 to 2, but has no dynamic
    /// variants.
    /// </summary>
    public enum DeviceType
    {
        LeftHandset,
        Microphone,
        RightHandset
    }

    public enum IntercomInviteType
    {
        Group,
        User
    }
    /// <summary>
    /// OldPhone and PresetRingTone1 are separate values, 16 and 17, after TrillBeep at 15.
    /// </summary>
    public enum RingTone
    {
        PlainRing,
        ModernRing1,
        ModernRing2,
        BrilliantTrillingRing,
        ClassicBellRing,
        ClassicDigital,
        ClassicRotary,
        DigitalBeep,
        LightRing,
        MelodicPianoRing,
        ModernRing3,
        PluckyRing,
        SharpTrillBeep,
        ShortBurstRing,
        StaccatoPulse,
        TrillBeep,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        OldPhone,
        PresetRingTone1
    }

    public enum SpeedDialContactType
    {
        ContactInfo,
        CdtSpeedDial,
        PbxSpeedDial
    }

    /// <summary>
    /// Explore is one further value, 10, after CommunityGroup at 9.
    /// </summary>
    public enum GlobalSearchResultType
    {
        Header,
        Banner,
        Recent,
        OpenDifferentPage,
        Button,
        Contact,
        Extension,
        DynamicIcm,
        CommunityUser,
        CommunityGroup,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        Explore
    }

    /// <summary>
    /// All takes 0, so OnlyMe is 1 here against 0 in ContactVisibility, and EntireFirm is 5 against
    /// 2. Values therefore do not carry across by cast, and AnyGroup through PrivateGroupOrGroup
    /// are 6 to 8.
    /// </summary>
    public enum VisibilityFilter
    {
        All,
        OnlyMe,
        Groups,
        Individuals,
        GroupAndIndividuals,
        EntireFirm,
        /// <summary>
        /// The names the page objects of another version read.
        /// </summary>
        AnyGroup,
        AnyPrivateGroup,
        PrivateGroupOrGroup
    }
}
