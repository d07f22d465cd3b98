/*
 * Groups the login details, session id, STUN/TURN settings and read-only settings that the gateway
 * login and audio engine start take.
 */
namespace DrameNix.Common.Components.Gateway
{
    public interface IUserInfo
    {
        ILoginInfo LoginInfoIface { get; }
        string SessionId { get; }
        StunTurn StunTurn { get; set; }
        StunTurnDynamic StunTurnDynamic { get; set; }
        ReadOnlySettings ReadOnlySettings { get; }
    }
}
