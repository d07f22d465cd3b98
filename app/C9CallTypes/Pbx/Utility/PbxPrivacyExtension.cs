/*
 * Decides whether a call, or one of its line appearances, shows as private on Cisco lines; for a
 * non-Cisco line or a null call every check returns false. Held and on-hold states force privacy,
 * otherwise the call's own privacy flag or the matching instance's flag decides.
 * GetLineAppearancePrivacy matches appearances by parsing each CallInstanceId through
 * GetInstanceId.
 */
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using System.Linq;

namespace C9CallTypes.Pbx.Utility
{
  public static class PbxPrivacyExtension
  {
    public static bool GetPbxSpeedDialPrivacy(this ICallModel callModel, bool isCisco)
    {
      if (!isCisco || callModel == null)
        return false;

      // Unlike the call-well check, setup hides nothing on speed dials, even with privacy on.
      if (callModel.CallState == CallUiStates.Setup)
        return false;
      else if (callModel.CallState == CallUiStates.OnHold || callModel.CallState == CallUiStates.Held)
        return true;
      return callModel.IsPrivacyOn;
    }

    public static bool GetPbxCallWellPrivacy(this ICallModel callModel, bool isCisco)
    {
      if (!isCisco || callModel == null)
        return false;

      if (callModel.CallState == CallUiStates.OnHold || callModel.CallState == CallUiStates.Held)
        return true;
      return callModel.IsPrivacyOn;
    }

    /// <summary>
    /// Determines whether the line appearance (DN) associated with the supplied instance
    /// should be shown as private.
    /// </summary>
    public static bool GetLineAppearancePrivacy(this ICallModel callModel, int instanceId, bool isCisco, out bool isOwnAppearance)
    {
      isOwnAppearance = false;
      if (!isCisco || callModel == null)
        return false;

      var primaryInstance = callModel.ExtendedSipInstances?.FirstOrDefault();
      // The first instance whose parsed id equals instanceId; ids that fail to parse become -1, so
      // -1 can match them.
      var currentInstance = callModel.ExtendedSipInstances?.FirstOrDefault(esi => GetInstanceId(esi.CallInstanceId) == instanceId);

      if (currentInstance == null)
        return false;

      // Held wins over every later check, whichever instance matched.
      if (callModel.CallState == CallUiStates.Held)
      {
        isOwnAppearance = true;
        return true;
      }

      if (callModel.CallState == CallUiStates.OnHold)
      {
        if (instanceId == GetInstanceId(primaryInstance?.CallInstanceId))
        {
          isOwnAppearance = true;
          return true;
        }
      }

      // During setup the first instance is the user's own and stays visible; other instances fall
      // through.
      if (callModel.CallState == CallUiStates.Setup)
      {
        if (instanceId == GetInstanceId(primaryInstance?.CallInstanceId))
        {
          isOwnAppearance = true;
          return false;
        }
      }

      // Raw string comparison, so "2" and "02" differ here even though both parse to 2.
      if (currentInstance.CallInstanceId == callModel.ActiveInstance)
      {
        isOwnAppearance = true;
        return callModel.IsPrivacyOn;
      }

      // A foreign appearance follows its own instance's privacy flag.
      return currentInstance.IsPrivacyOn;
    }

    /// <summary>
    /// Converts a string instance identifier to its integer representation.
    /// </summary>
    public static int GetInstanceId(this string id)
    {
      if (string.IsNullOrEmpty(id))
        return -1;
      // For example "2" gives 2, while "x2" gives -1.
      return int.TryParse(id, out var result) ? result : -1;
    }
  }
}
