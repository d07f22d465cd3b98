/*
 * Minimal status view of an intercom user that status updates work on. UserName is read-only; the
 * other fields are settable.
 */
namespace C9CallTypes.Intercom.Contracts.Services.UserService {
    public interface IDynamicIntercomUserStatus {
        int Id { get; set; }
        DynamicIntercomUserStatus Status { get; set; }
        string UserName { get; }
        string FullName { get; set; }
        string SocketId { get; set; }
        string UserVersion { get; set; }
    }
}
