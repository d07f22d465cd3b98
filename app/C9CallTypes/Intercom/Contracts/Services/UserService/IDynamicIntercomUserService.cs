/*
 * Manages the dynamic intercom user directory and its calls. It searches users through ISearch and
 * SIP lookups, fetches and assigns presence statuses, places group intercom calls and adds users
 * to existing ones. It creates intercom buttons and resolves full names and emails from user
 * names. Log in, log off and user preference loading hooks sit alongside.
 */
namespace C9CallTypes.Intercom.Contracts.Services.UserService {
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Models;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public interface IDynamicIntercomUserService : INotifyPropertyChanged, ISearch {
        ICommand AddRecentAsIntercomCommand { get; }
        void CreateIntercomButton(IList<IDynamicIntercomUser> users, bool isFromIntercomCallWell);
        bool DynamicIntercomEnabled { get; set; }
        bool SpeedDialExists(string dialPlan);
        /// <summary>
        /// The device defaults to AudioDeviceTarget.None, and the note defaults to empty.
        /// </summary>
        Task OnGroupDynamicIntercomCall(IList<IDynamicIntercomUser> users, InvokeSource invokeSource, string note = "", AudioDeviceTarget device = AudioDeviceTarget.None);
        Task OnAddUsersToIntercom(IList<IDynamicIntercomUser> users, string c9Ref, string note);
        void OnLoadUserPrefs(bool loadLocalData);
        void OnLoginCompleted();
        void OnLogOff();
        bool IsUserOnSupportedVersion(string userVersion);
        /// <summary>
        /// Status assignment takes an optional CancellationTokenSource, not a token, and it
        /// defaults to null; AssignStatus and the status fetch below follow the same pattern.
        /// </summary>
        Task AssignUserStatuses(IList<IDynamicIntercomUser> filteredUsers, CancellationTokenSource cancellationTokenSource = null);
        Task GetDynamicIntercomUsers();
        Task<IEnumerable<IDynamicIntercomUser>> GetSipUsers(string searchText, CancellationTokenSource cancellationTokenSource);
        Task<IDynamicIntercomUser> GetSipIntercomUser(string dialPlan);
        /// <summary>
        /// Returns the fetched statuses in a dictionary keyed by string, built from the user names
        /// passed in.
        /// </summary>
        Task<Dictionary<string, AdhocRemoteSocketRequest>> GetDynamicIntercomUsersStatuses(IEnumerable<string> usernames, CancellationTokenSource cancellationTokenSource = null);
        Task AssignStatus(IEnumerable<IDynamicIntercomUserStatus> outDatedUsers, System.Threading.CancellationTokenSource cancellationTokenSource = null);
        string GetFullName(string userName);
        string GetEmail(string userName);
        IEnumerable<IDynamicIntercomUser> GetUsersFromUsernames(IEnumerable<string> userNames);
        IEnumerable<IDynamicIntercomUser> GetDynamicIntercomUsersByEmail(IList<string> lowercaseEmailsAddresses);
        int GetDynamicIntercomRequestStatusCode();
    }
}
