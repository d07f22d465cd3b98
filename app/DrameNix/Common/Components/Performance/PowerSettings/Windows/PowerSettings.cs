namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    /// <summary>
    /// Named power settings; the ordinal of each entry depends on its position, so add new entries
    /// at the end.
    /// </summary>
    public enum PowerSettings
    {
        BatActionCrit,          // Critical battery action
        BatLevelCrit,           // Critial battery level
        BatActionLow,           // Low battery action
        BatLevelLow,            // Low battery level
        BatFlagsLow,            // Low battery flags

        // this policy is not configurable via the UI
        BatLevelReserve,        // Reserved battery level

        LidOpenWake,            // Lid open wake
        LidAction,              // Lid close action

        PButtonAction,          // Power button action	
        Shutdown,               // Shutdown setting index for Off only

        SleepButtonAction,      // Sleep button action	

        VideoAdapt,             // Adaptive video

        AdvancedColorQualityBias, // Advanced color quality bias.
        AllowDisplay,           // Allows or disallows on power shortage.

        VideoAdaptInc,          // Amount of video decrease in percent.

        VideoDimLevel,          // Video dim display percentage (overrides BrightnessDimLevel).
        VideoNormalLevel,       // Video normal level.
        VideoIdle,              // Idle timeout.

        DiskBurstIgnoreTime,    // Disk burst ignore time.
        DiskIdle,               // Idle timeout.

        LinkPowerManagementModeAdaptive, // Adaptive power management mode for PCI-E link.
        LinkPowerManagementModeHipmDipm, // HIPM DIPM power management mode for SATA link.

        EsBattThreshold,        // Battery saver activation threshold.
        EsBrightness,           // Auto brightness threshold.

        Aspm,                   // ASPM

        AwayMode,
        AllowRemoteOpenSleep,
        AllowStandBy,
        SystemRequired,
        RtcWake,
        HibernateIdle,
        HybridSleep,
        StandByIdle,
        UnattendedTimeOut,
        DeviceIdlePolicy,
        ConsoleLock,
        AllowNetworkingDuringStandBy,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        // PowerConfig logs them from the active plan.
        SLEEPAFTER_1,
        DISKSPINDOWN_1,
        VIDEOTIMEOUT_1,
        VIDEODIM_1,
        VIDEOBRIGHTNESS_1,
        VIDEOBRIGHTNESSDIMMED_1,
        VIDEOFADE_1,
        ADAPTIVEBRIGHTNESS_1,
        HEATINGPOLICY_1,
        COOLINGPOLICY_1,
        FORCEPASSIVECOOLING_2,
        DYNAMICTHERMALCOOLINGLEVEL_1,
        RECOVERYBIOSREQUIRED,
        RECOVERYBIOSMESSAGE,
        RECOVERYDRIVERREQUIRED,
        INITIALB0CLOCKFREQUENCY,
        MINCORESPEED_1,
        MAXCORESPEED_1,
        SOCCORESPEED_1,
        FSB1CORESPEED_1,
        FSB2CORESPEED_1,
        FSB3CORESPEED_1,
        MAXCORES_1,
        HYBRIDCOMPLETIONMARGIN_1
    }


    /// <summary>
    /// Groups used with PowerSettings; None means no subgroup.
    /// </summary>
    public enum PowerSettingsSubgroups
    {
        ProcessorSettings,      // Processor power settings
        Battery,                // Battery settings
        SystemButton,	        // System button sttings
        Video,	                // Video settings
        Disk,		            // Disk settings
        EnergySaver,            // Energy Saver settings
        PciExpressSettings,     // PCI Express Settings
        Sleep,
        None
    }
}
