using System;
using System.ComponentModel;
using System.Threading.Tasks;
using DrameNix.Common.DialPadState.CallConnections;

namespace DalbeDex.Common.Components.CallManager
{
  /// <summary>
  /// Model for all calls
  /// </summary>
  public interface ICallModelBase :
    INotifyPropertyChanged,
    ICallModeStateHolder
  {
    /// <summary>
    /// Used to determine whether the expand mode of the Call Well should display a hold
    /// or mute button
    /// </summary>
    bool IsMuted { get; set; }
    /// <summary>
    /// True when a held call has recalled the user after its hold time.
    /// </summary>
    bool IsHoldRecall { get; }
    bool RemoteLocked { get; }
    bool IsEnded { get; set; }
    /// <summary>
    /// Runs executionTask after delayInSeconds, leaving the ended call briefly visible before
    /// cleanup.
    /// </summary>
    Task StartCallEnded(int delayInSeconds, Action<CallModel> executionTask);
    void CallConnected();
  }
}
