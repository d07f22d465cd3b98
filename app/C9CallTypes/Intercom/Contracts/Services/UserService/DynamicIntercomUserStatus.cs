/*
 * Presence values for a dynamic intercom user. Look-alike pairs such as DnD and DoNotDisturb, or
 * InCall and On_Call, are distinct values.
 */
namespace C9CallTypes.Intercom.Contracts.Services.UserService {
    public enum DynamicIntercomUserStatus {
        None,
        Offline,
        Available,
        DnD,
        Requesting,
        Error,
        Unavailable,
        ServerError,
        Idle,
        DoNotDisturb,
        InCall,
        AvailableOnlyHold,
        Busy,
        BusyMC,
        Online,
        On_Call,
        Paging,
        Voice_Mail,
        Unknown
    }
}
