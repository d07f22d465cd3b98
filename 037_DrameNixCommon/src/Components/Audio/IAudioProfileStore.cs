/*
 * Declares the audio profile store. It holds the named profiles, a separate custom profile, the
 * selected profile and the Guid of the previous selection. It creates, renames, deletes and saves
 * profiles, reports save status and a success message, and raises events when the selection
 * changes or a profile is saved.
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
        /// Has the same type as IAudioProfile.Id, so it can be matched against entries in
        /// AudioProfiles.
        /// </summary>
        Guid PreviousSelectedGuid { get; }
        IEnumerable<IAudioProfile> AudioProfiles { get; }
        void InitSelectedAudioProfile(IAudioProfile audioProfile);
        void CheckIfDirty();
        void CreateNewAudioProfile(IAudioProfile audioProfile, string name);
        void UpdateCustomProfile(IAudioProfile audioProfile);
        /// <summary>
        /// Checks one profile against the input and output lists the caller passes, so the answer
        /// holds only for that snapshot.
        /// </summary>
        bool CheckIfAllDevicesAvailable(IAudioProfile profile, IList<WindowAudioDeviceAdapter> inputDevices, IList<WindowAudioDeviceAdapter> outputDevices);
        void Save();
        void AutoSave();
        /// <summary>
        /// Neither event carries arguments, so handlers must read SelectedAudioProfile or Saved to
        /// see the new state.
        /// </summary>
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
