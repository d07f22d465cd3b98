/*
 * Caches a user's preferences split into sections such as General, Audio and Pbx, with IsLoaded
 * and a UserPreferenceLoaded event. LoadAsync returns a UserPref and InitData takes one. Saves,
 * whole or partial and sync or async, return a bool. UserPreferenceSaved carries a SaveTarget, the
 * type the saves take, and Error carries a message string.
 */
using System.Threading;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.UserPreferences
{
    public interface IUserPreferenceCacheService
    {
        General General { get; }
        Audio Audio { get; }
        Network Network { get; }
        Codec Codec { get; }
        Misc Misc { get; }
        AudioSpkr AudioSpkr { get; }
        /// <summary>
        /// Gbtn is the only section with a setter here.
        /// </summary>
        BroadcastGroups Gbtn { get; set; }
        Pbx Pbx { get; }
        Broadcast Broadcast { get; }
        CallAnalytics CallAnalytics { get; }
        bool IsLoaded { get; }

        event System.Action UserPreferenceLoaded;
        event System.Action<SaveTarget> UserPreferenceSaved;

        event System.Action<string> Error;

        /// <summary>
        /// Saves UserPreference to Gateway, 
        /// SaveTarget gives ability to save specific user preferences
        /// </summary>
        Task<bool> SaveAsync(CancellationTokenSource cancellationTokenSource = null, SaveTarget saveTarget = SaveTarget.None);

        /// <summary>
        /// Saves UserPreferenceInfo to Gateway.
        /// SaveTarget gives ability to save specific user preferences
        /// </summary>
        bool Save(SaveTarget saveTarget = SaveTarget.None);

        Task<StatusResponse<UserPref>> LoadAsync(string userName, CancellationTokenSource cancellationTokenSource);

        void LogSettings();

        /// <summary>
        /// Partial saves take JSON and a path, like IUserPreferenceService.PartialPost, but no
        /// version number.
        /// </summary>
        Task<bool> PartialSaveAsync(string json, string path, CancellationTokenSource cancellationTokenSource = null,
            SaveTarget saveTarget = SaveTarget.None);

        bool PartialSave(string json, string path, SaveTarget saveTarget = SaveTarget.None);

        /// <summary>
        /// Per-target device GUID and name lookups, for input and output separately.
        /// </summary>
        string GetInputDeviceGuid(AudioDeviceTarget audioDeviceTarget);
        string GetOutputDeviceGuid(AudioDeviceTarget audioDeviceTarget);
        string GetInputDeviceName(AudioDeviceTarget audioDeviceTarget);
        string GetOutputDeviceName(AudioDeviceTarget audioDeviceTarget);
        void InitData(UserPref data);
    }
}
