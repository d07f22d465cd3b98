using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// Explicit numbers from 0 to 3, so the mode values must not be reordered.
    /// </summary>
    public enum VdiMode {
        /// <summary>
        /// NoneVdi is 0, the default value.
        /// </summary>
        NoneVdi = 0,
        VdiInOffice = 1,
        /// <summary>
        /// Work-from-home mode, the mode in which the RPC recovery logic is used.
        /// </summary>
        VdiWorkFromHome = 2,
        /// <summary>
        /// ForceNoneVdi has its own value, separate from NoneVdi.
        /// </summary>
        ForceNoneVdi = 3,

        // Members below are added from the callers.
        ServerApp,
        Rec,
        InitializationError,
        // Named by the CloudHub controller (018); no service sets it.
        Vdi,
        NotVDI = NoneVdi,
        WorkFromOffice = VdiInOffice,
        ON = VdiInOffice,

        // Added from the callers: the VDI mode service (015) and the gateway name these same modes
        // so. Native is the mode without VDI; VdiWio is the in-office VDI mode, the one whose mode
        // and RPC proxy flag the splash screen hands to the settings (ApplicationSettingfileManager
        // takes only NotVDI and WorkFromOffice) and in which the gateway validates and recovers the
        // RPC link; a stored VdiServerWio is turned into Native without probing, as ForceNoneVdi.
        Native = NoneVdi,
        VdiWio = VdiInOffice,
        Validated = VdiInOffice,
        VdiServerWio = ForceNoneVdi,
        // The audio volume service's name for the same mode.
        On = ON
    }
    /// <summary>
    /// Sets up and reports the VDI mode and the RPC proxy details.
    /// </summary>
    public interface IVdiModeService
    {
        /// <summary>
        /// Returns true when VDI mode is established.
        /// </summary>
        bool EstablishVdiMode();
        /// <summary>
        /// Asynchronous re-establishment of VDI mode, which honors the cancellation token.
        /// </summary>
        Task<bool> ReestablishVdiModeAsync(CancellationToken cancellationToken);
        VdiMode VdiMode { get; }
        string MediaServiceVersion { get; }
        /// <summary>
        /// An int rather than a bool.
        /// </summary>
        int UseRpcProxy { get; }
        /// <summary>
        /// Returns the RPC port number.
        /// </summary>
        int GetRpcPort();
        /// <summary>
        /// Checks the given supportedVersion against MediaServiceVersion.
        /// </summary>
        bool SupportedOnMediaServiceVersion(string supportedVersion);
        /// <summary>
        /// Reports whether the client is running in VDI mode.
        /// </summary>
        bool IsVdi { get; }
        string GetClientVersion();
    }
}
