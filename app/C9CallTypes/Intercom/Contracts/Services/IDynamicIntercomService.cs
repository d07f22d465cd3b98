// Stands in for the dynamic intercom service contract: the members DynamicIntercomService implements that its callers use.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9StateMachine;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Intercom.Contracts.Services
{
    /// <summary>
    /// The members form pairs that are used together: OnLogin with OnLogOff, RegisterInstantMessage
    /// with UnRegisterInstantMessage, and InitData with either the static buttons or the dial plan.
    /// </summary>
    public interface IDynamicIntercomService
    {
        IList<ISipDynamicIntercomSpeedDialModel> SipSpeedDials { get; }

        /// <summary>
        /// Registered has a setter, so callers as well as the implementation can change it.
        /// </summary>
        bool Registered { get; set; }

        string DialPlan { get; }

        IUserPreferenceCacheService UserPreferenceCacheService { get; }

        IAudioDeviceManager AudioDeviceManager { get; }

        ICommand ReleaseCommand { get; }

        /// <summary>
        /// Every argument after invokeSource is optional. A null passedDeviceTarget means no device
        /// was given, and redialFrom links the request to a call history entry.
        /// </summary>
        Task RequestSipIntercom(IDynamicIntercomUser farend, InvokeSource invokeSource, ISipDynamicIntercomSpeedDialModel speedDial = null, AudioDeviceTarget? passedDeviceTarget = null, CancellationTokenSource tokenSource = null, ICallHistoryEntry redialFrom = null);

        /// <summary>
        /// It reports success as a Task&lt;bool&gt;, unlike RequestSipIntercom, which returns a
        /// plain Task.
        /// </summary>
        Task<bool> InitiateOutgoingGroupDynamicIntercom(IList<IDynamicIntercomUser> users, AudioDeviceTarget device, string note, ICallHistoryEntry historyEntry);

        /// <summary>
        /// A user is removed from a group call by its status object together with the call's
        /// c9RefNum.
        /// </summary>
        void RemoveUserFromDynamicGroupIntercomCall(IDynamicIntercomUserStatus user, string c9RefNum);

        bool SendDynamicIntercomMessage(IDynamicIntercomUser user, string c9RefNum, string note);

        void InitData(IEnumerable<SipDynamicIntercomStaticButton> data);

        void InitData(SipDynamicIntercomDialPlanDto data);

        void OnLogin();

        void OnLogOff();

        void RegisterInstantMessage();

        void UnRegisterInstantMessage();

        void SetupRejoin();

        /// <summary>
        /// Rejoin data is kept per c9RefNum: UpdateRejoinStatus records the state, device and note,
        /// and ClearRejoinForButton drops them for that button.
        /// </summary>
        void UpdateRejoinStatus(IntercomState state, AudioDeviceTarget device, string c9RefNum, string note);

        void ClearRejoinForButton(string c9RefNum);

        Task<bool> DeleteSpeedDial(ISipDynamicIntercomSpeedDialModel speedDial);

        /// <summary>
        /// It takes an IntercomRecentInviteItem, which carries either a dial plan or a set of
        /// users.
        /// </summary>
        Task AddSipIntercomFromCallHistory(IntercomRecentInviteItem inviteItem, string buttonLabel, bool isLatching, IPage page);
    }
}
