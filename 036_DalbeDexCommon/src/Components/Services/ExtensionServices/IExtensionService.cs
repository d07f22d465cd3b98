using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.SipServices;
using DrameNix.Common.Pbx;

namespace DalbeDex.Common.Components.Services.ExtensionServices
{
  /// <summary>
  /// Receives whether registration succeeded.
  /// </summary>
  public delegate void RegisterTaskCompleted(bool isSuccessful);
  
  /// <summary>
  /// Loads, registers, diverts and unregisters the user's extensions, and reports message waiting.
  /// </summary>
  public interface IExtensionService
  {
    /// <summary>
    /// Fires when message waiting flag changes
    /// </summary>
    event Action<bool> AreMessagesWaiting;
    /// <summary>
    /// Fires when message waiting flag changes with necessary details denoting all the necessary data
    /// </summary>
    event Action<string, bool, int> MessageWaiting;
    /// <summary>
    /// Fires if extensions have been registered
    /// </summary>
    event Action<List<IExtension>> RegisteredExtensions;
    /// <summary>
    /// Fires when registration is complete.
    /// </summary>
    event RegisterTaskCompleted OnRegistrationCompleted;
    /// <summary>
    /// All extensions that the user has assigned to him/her
    /// </summary>
    ObservableCollection<IExtension> UserExtensions { get; }
    /// <summary>
    /// Returns outbound capable extensions.
    /// </summary>
    IEnumerable<IExtension> OutboundExtensions { get; }
    /// <summary>
    /// Dispose
    /// </summary>
    void Dispose();
    /// <summary>
    /// Returns the number to which the extension is diverted
    /// </summary>
    /// <param name="extension">Extension to get divert number for</param>
    /// <returns>The diverted to number</returns>
    string GetDivertToNumber(string extension);
    /// <summary>
    /// Determines whether or not the service has any extensions registered
    /// </summary>
    bool HasExtensionsRegistered();

    /// <summary>
    /// Load the extensions
    /// </summary>
    /// <remarks>This method exists to help with unit testing Dial Pad Service</remarks>
    void LoadExtensions();
    /// <summary>
    /// Prepares the service; TearDown shuts it down.
    /// </summary>
    void Setup();
    /// <summary>
    /// Shut down extension service
    /// </summary>
    void TearDown();

    /// <summary>
    /// Registers extensions. If its already registered, will just try to
    /// make sure the registration is still good, if not it forces a new
    /// registration.
    /// </summary>
    /// <returns>List of extensions to register for + flag indicating whether or not registration</returns>
    Task<PbxStepRegistrationResult> Register(CancellationTokenSource cancellationTokenSource, bool doRegister = true);
    /// <summary>
    /// doDivert picks the action: true diverts the extension, false cancels the divert. Returns
    /// whether the request was accepted.
    /// </summary>
    bool TryDivertExtension(string extension, bool doDivert);

    /// <summary>
    /// Moves the extensions over to an unregistered state.
    /// Go through each of the current extension and unregister it.  This method
    /// is called when switching from one pbx to another.
    /// </summary>
    void UnRegister(bool tearDown);
  }
}
