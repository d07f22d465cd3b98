/*
 * Decides whether privacy applies to a call shown on a speed dial, a call well or a line
 * appearance. All three return false for non-Cisco setups or a null call. Speed dial and call well
 * treat the In and Out states as private. Otherwise the call's IsPrivacyOn flag decides, or for
 * line appearances the flag of the matching SIP instance.
 */
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Models;
using DrameNix.Common.Pbx.Models;
using System.Linq;

namespace DalbeDex.Common
{
    public static class PbxPrivacyExtension
    {
        public static bool GetPbxSpeedDialPrivacy(this ICallModel callModel, bool isCisco)
        {
            if (!isCisco || callModel == null)
            {
                return false;
            }

            // Unlike the call-well check, an incoming call that is still connecting is reported as
            // not private here.
            if (callModel.CallState == CallUiStates.InConnecting)
            {
                return false;
            }

            if (callModel.CallState == CallUiStates.In || callModel.CallState == CallUiStates.Out)
            {
                return true;
            }

            return callModel.IsPrivacyOn;
        }

        public static bool GetPbxCallWellPrivacy(this ICallModel callModel, bool isCisco)
        {
            if (!isCisco || callModel == null)
            {
                return false;
            }

            if (callModel.CallState == CallUiStates.In || callModel.CallState == CallUiStates.Out)
            {
                return true;
            }

            return callModel.IsPrivacyOn;
        }

        public static bool GetLineAppearancePrivacy(this ICallModel callModel, int instanceId, bool isCisco, out bool isOwnAppearance)
        {
            isOwnAppearance = false;

            if (!isCisco || callModel == null)
            {
                return false;
            }

            // The first extended SIP instance is treated as the call's main instance. The target
            // is the instance whose parsed id equals instanceId.
            var mainSipInstance = callModel.ExtendedSipInstances?.FirstOrDefault();
            var targetInstance =
                callModel.ExtendedSipInstances?.FirstOrDefault(esi => GetInstanceId(esi.CallInstanceId) == instanceId);

            if (targetInstance == null)
            {
                return false; // privacy implicitly off and not own appearance
            }

            // Order matters. In marks any matching appearance as own and private, while Out and
            // InConnecting do so only for the main instance. All other cases fall through to the
            // active-instance check.
            if (callModel.CallState == CallUiStates.In)
            {
                isOwnAppearance = true;
                return true;   // privacy implicitly on
            }

            if (callModel.CallState == CallUiStates.Out)
            {
                if (instanceId == GetInstanceId(mainSipInstance?.CallInstanceId))
                {
                    isOwnAppearance = true;
                    return true;  // privacy implicitly on
                }
            }

            if (callModel.CallState == CallUiStates.InConnecting)
            {
                if (instanceId == GetInstanceId(mainSipInstance?.CallInstanceId))
                {
                    isOwnAppearance = true;
                    return false; // privacy implicitly off
                }
            }

            // For the active instance, the call-level privacy flag wins. Any other appearance
            // reports its own instance flag, and isOwnAppearance stays false.
            if (targetInstance.CallInstanceId == callModel.ActiveInstance)
            {
                isOwnAppearance = true;
                return callModel.IsPrivacyOn;
            }

            return targetInstance.IsPrivacyOn;
        }

        public static int GetInstanceId(string id)
        {
            // Null, empty or non-numeric ids map to -1; for example, "3" gives 3 and "abc" gives
            // -1. As a result, a caller passing -1 matches instances whose ids cannot be parsed.
            if (string.IsNullOrEmpty(id))
            {
                return -1;
            }

            if (int.TryParse(id, out var valInt))
            {
                return valInt;
            }

            return -1;
        }
    }
}
