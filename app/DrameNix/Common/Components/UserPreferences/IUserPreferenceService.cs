/*
 * Service contract for reading and writing user preferences. GetAsync fetches a UserPref by user
 * name. Post and PartialPost send a whole UserPrefInfo or a JSON fragment at a path, each with a
 * version number and answered with a VersionResponse. Every member wraps its result in a
 * StatusResponse.
 */
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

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
