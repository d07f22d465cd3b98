/*
 * Maps the typed setting enums onto appSettings keys read through ConfigurationManager, returning
 * null when a key is missing, cannot be parsed, or the enum value has no mapping.
 */
using System;
using System.Configuration;
using DrameNix.Contracts;

namespace DrameNix.Common.Wpf.Config
{
    public class AppSettingsService : IAppSettingsService
    {
        /// <summary>
        /// Only the first three cases use keys that differ from the member name; the rest use
        /// nameof, so renaming one of those members changes the key it reads.
        /// </summary>
        public int? Get(IntegerAppSetting setting)
        {
            switch (setting)
            {
                case IntegerAppSetting.RtpMax:
                    return ConfigAsInt("TEMP_MAXRPCPORT");
                case IntegerAppSetting.RtpMin:
                    return ConfigAsInt("TEMP_MINRPCPORT");
                case IntegerAppSetting.NewHoldRecordExpiryInSeconds:
                    return ConfigAsInt("TransferHoldToHoldInSeconds");
                case IntegerAppSetting.RtpStartPort:
                    return ConfigAsInt(nameof(IntegerAppSetting.RtpStartPort));
                case IntegerAppSetting.LocalRecordingFileUploadInterval:
                    return ConfigAsInt(nameof(IntegerAppSetting.LocalRecordingFileUploadInterval));
                case IntegerAppSetting.LocalRecordingFileUploadRetries:
                    return ConfigAsInt(nameof(IntegerAppSetting.LocalRecordingFileUploadRetries));
                case IntegerAppSetting.MaxArchiveFiles:
                    return ConfigAsInt(nameof(IntegerAppSetting.MaxArchiveFiles));
                case IntegerAppSetting.RecordingFileExpiryInSeconds:
                    return ConfigAsInt(nameof(IntegerAppSetting.RecordingFileExpiryInSeconds));
                case IntegerAppSetting.CrJanitorSleepIntervalMinutes:
                    return ConfigAsInt(nameof(IntegerAppSetting.CrJanitorSleepIntervalMinutes));
                case IntegerAppSetting.CrJanitorOldRecordAgeInDays:
                    return ConfigAsInt(nameof(IntegerAppSetting.CrJanitorOldRecordAgeInDays));
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Gives null instead of throwing: "8080" yields 8080, while a missing key, "abc" or "80.5"
        /// yields null.
        /// </summary>
        private int? ConfigAsInt(string name)
        {
            if (int.TryParse(
                ConfigurationManager.AppSettings.Get(name), 
                out var value))
            {
                return value;
            }
            return null;
        }

        public bool? Get(BooleanAppSetting setting)
        {
            switch (setting)
            {
                case BooleanAppSetting.IsSquirrel:
                    return ConfigAsBoolean(nameof(BooleanAppSetting.IsSquirrel));
                case BooleanAppSetting.IsMsiPerUser:
                    return ConfigAsBoolean(nameof(BooleanAppSetting.IsMsiPerUser));
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Accepts "true" or "False" in any case but not "1" or "yes"; those and missing keys give
        /// null.
        /// </summary>
        private bool? ConfigAsBoolean(string name)
        {
            if (Boolean.TryParse(
                ConfigurationManager.AppSettings.Get(name), 
                out var value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Returns the raw value without trimming or checks, so callers such as the update code
        /// must reject blank values themselves; unmapped settings give null.
        /// </summary>
        public string Get(StringAppSetting setting)
        {
            switch (setting)
            {
                case StringAppSetting.ProductVersion:
                    return ConfigurationManager.AppSettings.Get("ProductVersion");
                case StringAppSetting.DebugActivityRecordVersion:
                    return ConfigurationManager.AppSettings.Get("DebugActivityRecordVersion");
                case StringAppSetting.AutoUpdateUri:
                    return ConfigurationManager.AppSettings.Get("AutoUpdateUri");
                case StringAppSetting.CrJanitorLocalTimeRange:
                    return ConfigurationManager.AppSettings.Get("CrJanitorLocalTimeRange");
                default:
                    return null;
            }
        }
    }
}
