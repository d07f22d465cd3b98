/*
 * Chooses which of the user's extensions to dial out on. It persists the default outbound line and
 * resolves extension numbers to extension objects, optionally only among registered extensions.
 */
using System;
using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;

namespace DalbeDex.Common.Components.CallManager.LineManager
{
  public interface ILineManager : IDisposable
  {
    /// <summary>
    /// Resolves to true only when the new default was saved.
    /// </summary>
    Task<bool> SetDefaultOutboundExtension(Services.ExtensionServices.IExtension extension, Services.ExtensionServices.IExtension previousExtension);
    Services.ExtensionServices.IExtension GetDefaultOutboundExtension();
    Services.ExtensionServices.IExtension GetRegisteredDefaultOutboundExtension();
    Services.ExtensionServices.IExtension GetRegisteredExtensionFromNumber(string extension);
    Services.ExtensionServices.IExtension GetExtensionFromNumber(string extension);
  }
}
