/*
 * Contract for the store of dial pad buttons, whose Buttons are IButtonDialPadItem entries that
 * point back here through ButtonStore. It covers adding and removing buttons, releasing calls, log
 * off, dial tone and intercom dial pads, conference and transfer lookups, focus mode and SFU
 * request tracking. GlobalRelease, OnLogOff and the ReleaseCall delegate behind OnReleaseCall all
 * carry an isShutDown flag. OnLogOff returns a TaskCompletionSource<object>, the same type
 * GlobalRelease accepts.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Notification;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface IButtonStore
    {
        bool EnableRemoteActiveButtonFlashing { get; set; }
        IEnumerable<IButtonDialPadItem> Buttons { get; }
        string ShoutCanToggleOnLeftHandset { get; set; }
        string ShoutCanToggleOnMicrophone { get; set; }
        string ShoutCanToggleOnRightHandset { get; set; }
        string BoxOnCanToggleOnLeftHandset { get; set; }
        string BoxOnCanToggleOnMicrophone { get; set; }
        string BoxOnCanToggleOnRightHandset { get; set; }

        void TryCloseHandsetDialPad();

        /// <summary>
        /// T is the connection type and TK is the result type, constrained to
        /// IConnectionResult&lt;T&gt;, so a request and its result always refer to one connection
        /// type.
        /// </summary>
        bool OnConnectionStrategyInvoke<T, TK>(IConnectionRequest<TK> request)
           where T : IConnection
           where TK : IConnectionResult<T>;

        event ReleaseCall OnReleaseCall;

        bool IsLatchingEnforced(CallType callType, bool isPressed, bool forceLatched);

        void Clear();

        /// <summary>
        /// tcs defaults to null and isShutDown to false, so a plain call passes only fromBB.
        /// </summary>
        void GlobalRelease(bool fromBB, TaskCompletionSource<object> tcs = null, bool isShutDown = false);

        /// <summary>
        /// This should be called right before log off.
        /// <para>
        /// Only buttons' OnLogOut call should be called when tcs is set,
        /// otherwise this could introduce race condition in one instance
        /// where button microphone might be on with one user and being
        /// switched off as user logs out.
        /// </para>
        /// </summary>
        /// <param name="isShutDown"></param>
        TaskCompletionSource<object> OnLogOff(bool isShutDown);

        void RemoveButton(IButtonDialPadItem button);

        void AddButton(IButtonDialPadItem button);
        void NotifyCallWellReady(IConnectionUnderlying connectionUnderlying);

        bool BroadcastGroupConnectionActive { get; }
        bool IsAnyCdtExclusiveHold { get; }
        bool IsAnyPbxExclusiveHold { get; }

        /// <summary>
        /// Only toggleFrom, device and extension are required. privacy and recordingOnDemand are
        /// nullable bools, so null stays distinct from false.
        /// </summary>
        void ToggleDialToneDialPad(ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension, string character = null, bool fromCloudHub = false, string preferredLineAppearance = null, bool? privacy = null, bool? recordingOnDemand = null);

        void ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom toggleFrom, AudioDeviceTarget device, IEnumerable<string> users);

        ICommand CloseDialPadCommand { get; }

        ICommand CallWellToggleDialPadCommand { get; }

        ICommand CallWellToggleDynamicGroupIntercomCommand { get; }
        ICommand CancelCloudDialToneAppearanceRequestCommand { get; }

        void RemoveCdtConnections(IList<long> extensionIds);

        ITraderDialPadService GetTraderDialPadService();
        IConnectionStore GetConnectionStore();

        /// <summary>
        /// These three each build an ISfuRequest asynchronously from one dial pad item: for
        /// completing a conference, for completing an unsupervised conference, or for splitting
        /// one.
        /// </summary>
        Task<ISfuRequest> GetRequestParameterForCompleteConference(IDialPadItem legTwo);

        Task<ISfuRequest> GetRequestParameterForCompleteUnsupervisedConference(IDialPadItem legTwo);

        Task<ISfuRequest> GetRequestParameterForConferenceSplit(IDialPadItem appearance);

        bool FocusMode { get; set; }

        void DefaultFocusVolumeChanged(int value);

        void ResponseReceived(InstantMessage msg, Action<ISfuRequest> responseAction);

        /// <summary>
        /// The request comes with a task factory and a timeout callback, and the response callback
        /// in ResponseReceived takes the same ISfuRequest type.
        /// </summary>
        void AddSfuRequest(ISfuRequest request, Concurrency.ITaskFactory taskFactory, Action<ISfuRequest> timeoutAction);

        Task<Tuple<IDialPadItem, IDialPadItem>> GetTransferLegOneAndLegTwo();
    }
}
