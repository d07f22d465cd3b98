/*
 * Contract for the store behind the dial pad's buttons and groups. It exposes the buttons and
 * groups, lets callers add and remove buttons, and routes connection requests through
 * OnConnectionStrategyInvoke. It also carries dial-pad-wide controls: dial tone and intercom dial
 * pads opened by command or method, global release and log-off, and focus mode volume. The
 * remaining members build and track the requests used for conference, split and transfer legs.
 * OnLogOff returns a TaskCompletionSource<object?> of the same type GlobalRelease optionally
 * accepts, and both take an isShutDown flag.
 */
using DrameNix.Common.DialPadState.CallConnections;
using MineTra.Contracts.Gateway.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using System.Collections.Generic;


namespace DrameNix.Common.DialPadState
{
    public interface IButtonStore
    {
        bool EnableRemoteActiveButtonFlashing { get; set; }

        IButtonDisplayService ButtonDisplayService { get; }

        IEnumerable<IButtonDialPadItem> Buttons { get; }
        IList<IGroupDialPadItem> Groups { get; }

        /// <summary>
        /// The six string properties pair Shout and BoxOn with each of left handset, microphone and
        /// right handset.
        /// </summary>
        string ShoutCanToggleOnLeftHandset { get; set; }
        string ShoutCanToggleOnMicrophone { get; set; }
        string ShoutCanToggleOnRightHandset { get; set; }

        string BoxOnCanToggleOnLeftHandset { get; set; }
        string BoxOnCanToggleOnMicrophone { get; set; }
        string BoxOnCanToggleOnRightHandset { get; set; }

        void TryCloseHandsetDialPad();
        /// <summary>
        /// T is the connection type and TK its result type; the request's type argument must be
        /// that same TK.
        /// </summary>
        bool OnConnectionStrategyInvoke<T, TK>(IConnectionRequest<TK> request) where TK : IConnectionResult where T : IConnection;

        event ReleaseCall? OnReleaseCall;

        void SetupBroadcastGroups();
        bool IsLatchingEnforced(CallType callType, bool isPressed, bool forceLatched);
        void Clear();
        /// <summary>
        /// tcs and isShutDown are optional, defaulting to null and false.
        /// </summary>
        void GlobalRelease(bool fromBB, TaskCompletionSource<object?>? tcs = null, bool isShutDown = false);
        TaskCompletionSource<object?> OnLogOff(bool isShutDown);

        void RemoveButton(IButtonDialPadItem button);
        void AddButton(IButtonDialPadItem button);
        bool BroadcastGroupConnectionActive { get; }
        bool IsAnyCdtExclusiveHold { get; }

        void NotifyCallWellReady(IConnectionUnderlying connectionUnderlying);

        /// <summary>
        /// Only toggleFrom, device and extension are required. Privacy and recordingOnDemand are
        /// bool?, so null leaves them unspecified, which is not the same as false.
        /// </summary>
        void ToggleDialToneDialPad(ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension,
            string? character = null, bool fromCloudHub = false, string? preferredLineAppearance = null,
            bool? privacy = default(bool?), bool? recordingOnDemand = default(bool?));

        void ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom toggleFrom, AudioDeviceTarget device, IEnumerable<string> users);
        ICommand CloseDialPadCommand { get; }
        ICommand CallWellToggleDialPadCommand { get; }
        ICommand CallWellToggleDynamicGroupIntercomCommand { get; }
        ICommand CancelCloudDialToneAppearanceRequestCommand { get; }

        void RemoveCdtConnections(IList<long> extensionIds);
        ITraderDialPadService GetTraderDialPadService();
        IConnectionStore GetConnectionStore();
        CloudDialToneConnection? GetCloudDialToneLeg1();

        /// <summary>
        /// These three members return Task&lt;ICdtRequest&gt;, so building the request parameters
        /// can be awaited. The conference pair differs only in the unsupervised variant.
        /// </summary>
        Task<ICdtRequest> GetRequestParameterForCompleteConference(IDialPadItem legTwo);
        Task<ICdtRequest> GetRequestParameterForCompleteUnsupervisedConference(IDialPadItem legTwo);
        Task<ICdtRequest> GetRequestParameterForConferenceSplit(IDialPadItem appearance);
        bool FocusMode { get; set; }
        void DefaultFocusVolumeChanged(int value);
        /// <summary>
        /// ResponseReceived pairs an InstantMessage with a callback taking an ICdtRequest.
        /// AddSfuRequest takes the request, an ITaskFactory and a callback named for timeout.
        /// </summary>
        void ResponseReceived(InstantMessage msg, Action<ICdtRequest> responseAction);
        void AddSfuRequest(ICdtRequest request, ITaskFactory taskFactory, Action<ICdtRequest> timeoutAction);
        Task<Tuple<IDialPadItem, IDialPadItem>> GetTransferLegOneAndLegTwo();
    }
}
