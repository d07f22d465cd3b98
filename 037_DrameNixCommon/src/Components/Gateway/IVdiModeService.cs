/*
 * Declares the service that settles the VdiMode once, or again asynchronously with cancellation,
 * and reports the media service version and the proxy setting.
 */
namespace DrameNix.Common.Components.Gateway
{
    public enum VdiMode
    {
        NoneVdi,
        VdiInOffice,
        VdiWorkFromHome,
        ForceNoneVdi
    }

    public interface IVdiModeService
    {
        bool EstablishVdiMode();
        System.Threading.Tasks.Task<bool> ReestablishVdiModeAsync(System.Threading.CancellationToken cancellationToken);

        VdiMode VdiMode { get; }
        string MediaServiceVersion { get; }
        /// <summary>
        /// UseRpcProxy is an int, not a bool, so it can carry more than two states.
        /// </summary>
        int UseRpcProxy { get; }
        bool SupportedOnMediaServiceVersion(string supportedVersion);
    }
}
