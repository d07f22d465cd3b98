/*
 * Contract for an in-memory cache of one user's preferences, split into sections such as General,
 * Audio, Network, Codec and Pbx. LoadAsync fetches preferences by user name and returns a
 * StatusResponse, while InitData fills the cache from a UserPref already in hand. Saving comes
 * whole (Save, SaveAsync) or partial (PartialSave, PartialSaveAsync, which take a JSON fragment
 * and a path), each in a blocking and a task-returning form with a SaveTarget defaulting to None.
 */
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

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
        CodecSpkr CodecSpkr { get; }
        /// <summary>
        /// Gbtn is the only section with a setter, so callers can replace the BroadcastGroups
        /// section as a whole instead of editing it in place.
        /// </summary>
        BroadcastGroups Gbtn { get; set; }
        Pbx Pbx { get; }
        Broadcast Broadcast { get; }

        CallAnalytics CallAnalytics { get; }

        event Action UserPreferenceLoaded;
        event Action<SaveTarget> UserPreferenceSaved;
        event Action<string> Error;

        bool IsLoaded { get; }

        /// <summary>
        /// The async members take a CancellationTokenSource, not a CancellationToken, so the callee
        /// receives the source itself rather than only its token.
        /// </summary>
        Task<bool> SaveAsync(CancellationTokenSource cancellationTokenSource, SaveTarget saveTarget = SaveTarget.None);

        bool Save(SaveTarget saveTarget = SaveTarget.None);

        Task<StatusResponse<UserPref>> LoadAsync(string userName, CancellationTokenSource cancellationTokenSource);

        void LogSettings();

        void InitApplicationType();

        ApplicationType ApplicationType { get; }

        Task<bool> PartialSaveAsync(string json, string path, CancellationTokenSource cancellationTokenSource, SaveTarget saveTarget = SaveTarget.None);

        bool PartialSave(string json, string path, SaveTarget saveTarget = SaveTarget.None);

        string GetInputDeviceGuid(AudioDeviceTarget audioDeviceTarget);
        string GetOutputDeviceGuid(AudioDeviceTarget audioDeviceTarget);
        string GetInputDeviceName(AudioDeviceTarget audioDeviceTarget);
        string GetOutputDeviceName(AudioDeviceTarget audioDeviceTarget);

        void InitData(UserPref data);
    }
}

#nullable restore
