/*
 * Describes one call as the call manager and call well track it. It combines the base call state
 * from ICallModelBase (mute, hold recall, remote lock, ended) with the connection, identity, call
 * type and device target contracts. It carries the routing data that placed the call: extension,
 * line appearance, speed dial and dialed number. It also holds several identifiers (connection,
 * unique, global call, dialog and instance ids), start and duration times, and the start action
 * and stop reasons. Conference state links two calls through OtherConferenceCall plus the 3-way
 * and 4-way flags. CallConnected and StopCall are the lifecycle hooks a call model receives.
 */
using System;
using System.Collections.Generic;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Models;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Components.CallManager
{
  public interface ICallModel : ICallModelBase,
                                IConnectionUnderlying,
                                IIdSpecific,
                                ICallType,
                                IDeviceTarget
  {
    IDialPadItem LineAppearance
    {
      get;
      set;
    }
    IDialPadItem SpeedDial
    {
      get;
      set;
    }
    Extension CallExtension { get; set; }
    string ConnectionStoreUniqueId { get; set; }
    int ConnectionId { get; set; }
    string UcId { get; set; }
    string Ts { get; set; }
    int CallRecFileCounter { get; set; }
    string DialedNumber { get; set; }
    DateTime CallStartTime { get; set; }
    DateTime CallDurationStartTime { get; set; }
    CallStartAction CallStartAction { get; set; }
    CallStopReasons CallStopReasons { get; set; }
    IEnumerable<ExtendedSipInstance> ExtendedSipInstances { get; set; }
    bool ShouldRememberDevice { get; }
    bool IsSharedLineGenerated { get; set; }
    long ContactId { get; set; }
    string FarendArName { get; set; }
    bool IsBarged { get; set; }
    string GlobalCallId { get; set; }
    string ContactName { get; }
    bool IsMuted { get; set; }
    bool ShowPrivacy { get; }
    string VcName { get; }
    string CallInstanceId { get; }
    string NonCiscoDisplayInstanceId { get; set; }
    string ActiveInstance { get; }
    
    /// <summary>
    /// Declared with new, so it hides an inherited member of the same name; code using an
    /// ICallModel reference binds here, while code using the base interface binds to the inherited
    /// member.
    /// </summary>
    new bool Is3WayConference { get; set; }

    string UniqueCallIdentifier { get; }
    string DialogId { get; set; }
    CallModel OtherConferenceCall { get; set; }
    bool Is4WayConference { get; set; }
    int ConferenceCallLine { get; set; }
    bool IsInJoinConference { get; set; }
    bool IsConference { get; }
    string Extension { get; }
    string DisplayExtension { get; }
    int Volume { get; set; }
    DalbeDex.Common.Models.IPbxCallItem Underlying { get; }
    int InstanceId { get; }
    bool IsActiveOnUi { get; }

    void CallConnected();
    void StopCall();

    ContactInfo TargetSpeedDial { get; set; }
    bool TargetSpeedDialUnlinked { get; set; }
    /// <summary>
    /// Also hides an inherited member with new, so which member is used depends on the static type
    /// of the reference.
    /// </summary>
    new string ConnectedNumber { get; }
    bool IsPrivacyOn { get; }
  }
}
