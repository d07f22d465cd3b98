/*
 * Keeps recent dynamic intercom sessions under a string id. An entry is created, can gain users,
 * and is closed by the same id. SIP entries have their own creator.
 */
namespace C9CallTypes.Intercom.Contracts.Services {
    using System.Collections.Generic;
    using C9CallTypes.Intercom.Contracts.Services.UserService;

    public interface IDynamicIntercomRecentsService {
        void CreateRecentEntry(string id, IEnumerable<IDynamicIntercomUserStatus> users);
        void AddRecentUsers(string id, IEnumerable<IDynamicIntercomUserStatus> users);
        void CloseRecentEntry(string id);
        void OnLogin();
        IEnumerable<DynamicIntercomRecent> GetRecents();
        void OnLogOff();
        void CreateSipDynamicEntry(string id, string userName, string fullName, string dialplan);
    }
}
