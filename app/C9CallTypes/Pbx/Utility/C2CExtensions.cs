using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using MineTra.Contracts;
using DrameNix.Contracts.Contacts;

namespace C9CallTypes.Pbx.Utility
{
  public static class C2CExtensions
  {
    /// <summary>
    /// Display text for a line appearance: "Private" when privacy applies to a
    /// foreign appearance, otherwise the contact name, connected number or dialed
    /// number, falling back to the extension number.
    /// </summary>
    public static string LineAppearanceDisplayNumber(ICallModel callModel, IPbxExtensionViewModel extension, bool isPrivacyOn, bool isOwnAppearance)
    {
      if (callModel != null)
      {
        // Privacy hides only foreign appearances; the owner of the appearance still sees the real
        // contact or number.
        if (isPrivacyOn && !isOwnAppearance)
          return "Private";
        else if (!string.IsNullOrEmpty(callModel.ContactName) && !callModel.ContactName.ToLowerInvariant().Contains("unknown"))
          return callModel.ContactName;
        else if (string.IsNullOrEmpty(callModel.ConnectedNumber) || callModel.ConnectedNumber.ToLowerInvariant().Contains("unknown"))
          return callModel.DialedNumber;
        return callModel.ConnectedNumber;
      }
      else if (extension != null)
        return extension?.Extension?.Number;
      return "";
    }

    /// <summary>
    /// Same display logic as LineAppearanceDisplayNumber minus the privacy
    /// decisions.
    /// </summary>
    public static string CallModelDisplayNumber(ICallModel callModel, IContactInfo contact, IPbxExtensionViewModel extension)
    {
      if (callModel != null)
      {
        if (!string.IsNullOrEmpty(callModel.ContactName) && !callModel.ContactName.ToLowerInvariant().Contains("unknown"))
          return callModel.ContactName;
        else if (string.IsNullOrEmpty(callModel.ConnectedNumber) || callModel.ConnectedNumber.ToLowerInvariant().Contains("unknown"))
          return callModel.DialedNumber;
        return callModel.ConnectedNumber;
      }
      else if (contact != null)
        return contact.PreferredNumber;
      else if (extension != null)
        return extension?.Extension?.Number;
      return "";
    }

    /// <summary>
    /// Derives the 'x1', 'x1,2' etc. suffix. When available the full
    /// call-instance list wins over the single-instance fallback.
    /// </summary>
    public static string InstanceConverter(IEnumerable<IExtendedSipInstance> extendedSipInstances, string instance, string nonCiscoInstance = null)
    {
      // The non-Cisco instance is used only when the primary instance is null or empty; a null
      // result becomes empty so no "x" prefix is produced.
      var instanceId = string.IsNullOrEmpty(instance) ? nonCiscoInstance : instance;
      instanceId = instanceId ?? String.Empty;

      if (extendedSipInstances == null)
        return !string.IsNullOrEmpty(instanceId) ? $"x{instanceId}" : String.Empty;

      // Instance entries with a null or empty CallInstanceId are dropped, and when none remain the
      // single-instance fallback below is used instead.
      var ids = extendedSipInstances.Where(e => !string.IsNullOrEmpty(e.CallInstanceId)).Select(e => e.CallInstanceId).ToList();
      if (ids.Any())
      {
        // Sort so x1,2 displays consistently regardless of list order
        var sorted = string.Join(",", ids.OrderBy(s => s));
        return $"x{sorted}";
      }

      return !string.IsNullOrEmpty(instanceId) ? $"x{instanceId}" : String.Empty;
    }

    /// <summary>
    /// Uses the configured button label and falls back to the display name.
    /// </summary>
    public static string LineAppearanceButtonLabel(this string buttonLabel, string displayName)
    {
      return !string.IsNullOrEmpty(buttonLabel) ? buttonLabel : displayName;
    }

    /// <summary>
    /// Call-wells show nothing for a conference, otherwise the connected number,
    /// falling back to the dialed number when unknown.
    /// </summary>
    public static string CallWellDisplayNumber(string connectedNumber, string dialedNumber, bool isConference)
    {
      if (isConference)
        return string.Empty;

      // An unknown or empty connected number falls back to the dialed number, for example
      // "Unknown" with dialed "2001" shows "2001".
      return string.IsNullOrEmpty(connectedNumber) || connectedNumber.ToLowerInvariant().Contains("unknown") ? dialedNumber : connectedNumber;
    }

    /// <summary>
    /// Resolves the actual audio device used for a call based on the user's
    /// device preference and the call's active phase.
    /// </summary>
    public static AudioDeviceTarget ToPbxDeviceTarget(bool shouldRememberDevice, CallUiStates callState, AudioDeviceTarget defaultDeviceTarget, AudioDeviceTarget usedDeviceTarget)
    {
      // Only during Setup may the remembered-device preference be ignored in favour of the
      // default; once the call has moved on, the device actually in use is kept.
      return callState != CallUiStates.Setup ? usedDeviceTarget :
        !shouldRememberDevice ? defaultDeviceTarget : usedDeviceTarget;
    }
  }
}
