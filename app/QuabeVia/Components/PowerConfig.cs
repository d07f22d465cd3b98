/*
 * Writes one diagnostic log entry that describes the machine's power setup after each login. The
 * constructor subscribes LogAllPowerInfo to LoginCompleted on a background thread, so the native
 * power queries do not block the thread that raised the event. Three helpers add properties to one
 * shared log event builder. Each helper catches its own exceptions and returns false, and the
 * caller turns that into a separate warning. The builder is emitted once at the end, however many
 * sections succeeded.
 */
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Performance.PowerSettings.Windows;
using DrameNix.Common.Events;
using Prism.Events;
using System;
using System.Collections.Generic;
using static DrameNix.Common.Components.Performance.PowerSettings.Windows.PowerProf;

namespace QuabeVia.Components
{
    public class PowerConfig : IPowerConfig
    {
        private readonly ILogService _logService;

        /// <summary>
        /// Each entry becomes three properties named after its enum value: a description, the
        /// plugged-in value and the battery value.
        /// </summary>
        private readonly List<PowerSettings> _requestedSettings = new()
        {
            PowerSettings.SLEEPAFTER_1,
            PowerSettings.DISKSPINDOWN_1,
            PowerSettings.VIDEOTIMEOUT_1,
            PowerSettings.VIDEODIM_1,
            PowerSettings.VIDEOBRIGHTNESS_1,
            PowerSettings.VIDEOBRIGHTNESSDIMMED_1,
            PowerSettings.VIDEOFADE_1,
            PowerSettings.ADAPTIVEBRIGHTNESS_1,
            PowerSettings.HEATINGPOLICY_1,
            PowerSettings.COOLINGPOLICY_1,
            PowerSettings.FORCEPASSIVECOOLING_2,
            PowerSettings.DYNAMICTHERMALCOOLINGLEVEL_1,
            PowerSettings.RECOVERYBIOSREQUIRED,
            PowerSettings.RECOVERYBIOSMESSAGE,
            PowerSettings.RECOVERYDRIVERREQUIRED,
            PowerSettings.INITIALB0CLOCKFREQUENCY,
            PowerSettings.MINCORESPEED_1,
            PowerSettings.MAXCORESPEED_1,
            PowerSettings.SOCCORESPEED_1,
            PowerSettings.FSB1CORESPEED_1,
            PowerSettings.FSB2CORESPEED_1,
            PowerSettings.FSB3CORESPEED_1,
            PowerSettings.MAXCORES_1,
            PowerSettings.HYBRIDCOMPLETIONMARGIN_1,
        };

        public PowerConfig(ILogService logService, IEventAggregator eventAggregator)
        {
            _logService = logService;

            // The user argument is not read. The event serves only as a trigger to take a snapshot
            // after login.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(LogAllPowerInfo, ThreadOption.BackgroundThread);
        }
        public void LogAllPowerInfo(UserInfo user)
        {
            ILogEventBuilder powerInfoLeb = new LogEventBuilder(_logService)
                .Message("Power Info: User Permissions (UP), Power Policies (PP), Power Scheme (PS)");

            if (!AddUserPermissionsToBuilder(powerInfoLeb))
            {
                _logService.Warn("It is not possible to read the user's power scheme permissions.");
            }

            if (!AddCurrentPowerPoliciesToBuilder(powerInfoLeb))
            {
                _logService.Warn("It is not possible to read the user's power policies.");
            }

            if (!AddPowerSchemeInfoToBuilder(powerInfoLeb))
            {
                _logService.Warn("It is not possible to read the user's power plan.");
            }

            // This is emitted even if all three sections failed, so the entry can carry only the
            // message.
            powerInfoLeb.Info();
        }

        private bool AddUserPermissionsToBuilder(ILogEventBuilder powerInfoLeb)
        {
            try
            {
                // Boolean results are lowercased, so they log as "true" or "false". The platform
                // role is written with its own ToString.
                powerInfoLeb.Property("PWR_UP_suspend_allowed", IsPwrSuspendAllowed().ToString().ToLower())
                        .Property("PWR_UP_shutdown_allowed", IsPwrShutdownAllowed().ToString().ToLower())
                        .Property("PWR_UP_hibernate_allowed", IsPwrHibernateAllowed().ToString().ToLower())
                        .Property("PWR_UP_edit_power_scheme_allowed", CanUserWritePwrScheme().ToString().ToLower())
                        .Property("PWR_UP_platform_role", PowerDeterminePlatformRole().ToString());
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
                return false;
            }

            return true;
        }

        private bool AddCurrentPowerPoliciesToBuilder(ILogEventBuilder powerInfoLeb)
        {
            SystemPowerPolicy pSysPwrPol;
            GlobalPowerPolicy pGblPwrPol;

            try
            {
                // A false result from the policy query ends this section without an exception and
                // without adding any policy properties.
                if (!GetCurrentPowerPolicies(out pGblPwrPol, out pSysPwrPol))
                {
                    return false;
                }

                // Action values are logged by name through GetName. The idle timeout is logged as
                // its raw number.
                powerInfoLeb.Property("PWR_PP_SYS_idle_action", pSysPwrPol.Idle.Action.GetName())
                            .Property("PWR_PP_SYS_idle_timeout", pSysPwrPol.IdleTimeout.ToString())
                            .Property("PWR_PP_SYS_lid_close_action", pSysPwrPol.LidClose.Action.GetName())
                            .Property("PWR_PP_SYS_power_button_action", pSysPwrPol.PowerButton.Action.GetName())
                            .Property("PWR_PP_SYS_sleep_button_action", pSysPwrPol.SleepButton.Action.GetName())
                            .Property("PWR_PP_SYS_dim_screen", pSysPwrPol.VideoDimDisplay.ToString().ToLower());
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
                return false;
            }
            return true;
        }

        private bool AddPowerSchemeInfoToBuilder(ILogEventBuilder powerInfoLeb)
        {
            // This starts as an empty Guid. If the plan lookup throws, the method returns before
            // the loop, so the loop only ever sees the real active plan.
            Guid activePwrSchemeGuid = new Guid();

            try
            {
                activePwrSchemeGuid = GetActivePlan();
                string? activeSchemeName = GetPlanName(activePwrSchemeGuid);
                // A zero result from the restore check is logged as "true". Any other result is
                // logged as "false".
                powerInfoLeb.Property("PWR_PS_active_power_plan_name", activeSchemeName)
                            .Property("PWR_PS_restore_power_plan_to_default_settings_allowed", (PowerCanRestoreIndividualDefaultPowerScheme(ref activePwrSchemeGuid) == 0).ToString().ToLower());
            }
            catch
            {
                // A failure here skips all per-setting properties, because the loop needs a valid
                // plan Guid.
                return false;
            }

            //Adding values corresponding to single power settings for the final log.
            foreach (PowerSettings powSettSub in _requestedSettings)
            {
                // Every description and value lookup below needs the subgroup that holds this
                // setting.
                PowerSettingsSubgroups settingSubgroup = powSettSub.SettingSubGroup();
                string settingDesc;
                string settingValueAcStr;
                string settingValueDcStr;

                try
                {
                    // Each of the three reads has its own try, so one failing read becomes "N/A"
                    // and does not drop the setting's other values or later settings.
                    settingDesc = GetPlanSettingDescription(activePwrSchemeGuid, settingSubgroup, powSettSub);
                }
                catch
                {
                    settingDesc = "N/A";
                }

                try
                {
                    // The value read for PowerMode.AC is logged as _PLUG, and the value for DC
                    // below is logged as _BATT.
                    settingValueAcStr = EnumExtensions.FormatSettingValue(powSettSub, GetPlanSettingValue(activePwrSchemeGuid, settingSubgroup, powSettSub, PowerMode.AC), false);
                }
                catch
                {
                    settingValueAcStr = "N/A";
                }

                try
                {
                    settingValueDcStr = EnumExtensions.FormatSettingValue(powSettSub, GetPlanSettingValue(activePwrSchemeGuid, settingSubgroup, powSettSub, PowerMode.DC), false);
                }
                catch
                {
                    settingValueDcStr = "N/A";
                }

                powerInfoLeb.Property($"PWR_PS_{powSettSub}", settingDesc)
                            .Property($"PWR_PS_{powSettSub}_PLUG", settingValueAcStr)
                            .Property($"PWR_PS_{powSettSub}_BATT", settingValueDcStr);
            }
            // This returns true even when every per-setting read fell back to "N/A".
            return true;
        }
    }
}
