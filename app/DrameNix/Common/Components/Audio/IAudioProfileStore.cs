/*
 * Holds the audio profiles, the selected and custom ones, and their saved state. IsDirty with
 * CheckIfDirty tracks unsaved changes, Save and AutoSave write them, and OnSelectedProfileChanged
 * and OnAudioProfileSave announce selection and save.
 */
using System;
using System.Collections.Generic;
using DrameNix.Common.Controls.Notification;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioProfileStore
    {
        bool IsDirty { get; }
        void Login();

        IAudioProfile CustomProfile { get; }

        IAudioProfile SelectedAudioProfile { get; set; }

        /// <summary>
        /// PreviousSelectedGuid has the same Guid type as IAudioProfile.Id, so it can identify a
        /// profile.
        /// </summary>
        Guid PreviousSelectedGuid { get; }

        IEnumerable<IAudioProfile> AudioProfiles { get; }

        void InitSelectedAudioProfile(IAudioProfile audioProfile);

        void CheckIfDirty();

        void CreateNewAudioProfile(IAudioProfile audioProfile, string name);

        void UpdateCustomProfile(IAudioProfile audioProfile);

        bool CheckIfAllDevicesAvailable(IAudioProfile profile, IList<IWindowAudioDeviceAdapter> inputDevices,
            IList<IWindowAudioDeviceAdapter> outputDevices);

        void Save();
        void AutoSave();

        event Action OnSelectedProfileChanged;

        event Action OnAudioProfileSave;

        void DeleteProfile(IAudioProfile audioProfile);
        void LogAudioProfile(IAudioProfile audioProfile, string logReason);
        SaveStatus Saved { get; }
        string SuccessNotification { get; }
        void RenameProfile(IAudioProfile audioProfile, string name);
        void NotifyAudioProfileSuccess(string message);
        void DisplaySelectedProfileNotification();
        void NotifyExclusiveModeChange();
    }
}
