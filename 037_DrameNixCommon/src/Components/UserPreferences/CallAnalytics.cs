/*
 * Holds call analytics settings and works out where recordings are stored. Both Is...Enabled
 * checks call GetRecordingStorage and test its result for membership.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using DrameNix.Common.Models;
    using System;



    public class CallAnalytics
    {
        #region Public Properies
        public int EnableEnhancedMetadata { get; set; }
        public int EnableLocalRecording { get; set; }
        public string LocalRecordingUri { get; set; }
        public string RecordingStorage { get; set; }
        #endregion

        #region Public Methods
        public bool IsLocalRecordingEnabled()
        {
            var recordingStorageOption = GetRecordingStorage();

            return recordingStorageOption == Models.RecordingStorage.CloudAndLocal ||
                   recordingStorageOption == Models.RecordingStorage.Local;
        }

        /// <summary>
        /// RecordingStorage text takes precedence. Only when it is null or empty does the
        /// EnableLocalRecording int decide, and any nonzero value means CloudAndLocal.
        /// </summary>
        public Models.RecordingStorage GetRecordingStorage()
        {
            if (string.IsNullOrEmpty(RecordingStorage))
            {
                return EnableLocalRecording != 0
                    ? Models.RecordingStorage.CloudAndLocal
                    : Models.RecordingStorage.Cloud;
            }

            // Parsing ignores case, so "local" matches Local. Text that matches no member falls
            // back to CloudAndLocal, which makes both the local and the cloud checks return true.
            if (!Enum.TryParse(RecordingStorage, true, out Models.RecordingStorage storageOption))
            {
                return Models.RecordingStorage.CloudAndLocal;
            }

            return storageOption;
        }

        public bool IsCloudStorageEnabled()
        {
            var recordingStorageOption = GetRecordingStorage();
            
            return recordingStorageOption == Models.RecordingStorage.CloudAndLocal ||
                   recordingStorageOption == Models.RecordingStorage.Cloud;
        } 
        #endregion
    }
}
