using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Authentication
{
    /// <summary>
    /// Manages the access token's lifetime from login through logout.
    /// </summary>
    public interface IAccessTokenManager
    {
        bool IsActive { get; }
        bool IsTokenExpired { get; }
        /// <summary>
        /// This flag is settable by callers, so any code that starts a login or logout is
        /// responsible for setting and clearing it.
        /// </summary>
        bool PendingLoginLogout { get; set; }

        // Initialize 
        Task InitializeAsync(string authToken, CancellationToken cancellationToken);

        // Stop the token validation after logout.
        Task StopAsync();

        // Retrieve Access token
        AccessToken GetAccessToken(CancellationToken cancellationToken);

        // Validate Access Token
        Task<bool> ValidateAccessTokenAsync(CancellationToken cancellationToken);

        // Invalidate Token
        void Invalidate(string token);
    }
}
