/*
 * Reads and writes user preferences: GetAsync loads by user name, Post sends a whole UserPrefInfo
 * and PartialPost sends JSON for one path, each with a version and returning a VersionResponse,
 * and each write comes in synchronous and async forms.
 */
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.UserPreferences
{
    public interface IUserPreferenceService
    {
        Task<StatusResponse<UserPref>> GetAsync(string userName, CancellationTokenSource cancellationTokenSource);
        Task<StatusResponse<VersionResponse>> PartialPostAsync(string json, string path, int version, CancellationTokenSource cancellationTokenSource);
        StatusResponse<VersionResponse> PartialPost(string json, string path, int version);
        StatusResponse<VersionResponse> Post(UserPrefInfo data, int version);
        Task<StatusResponse<VersionResponse>> PostAsync(UserPrefInfo data, int version, CancellationTokenSource cancellationTokenSource);
    }
}
