using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using MineTra.Contracts;

namespace DalbeDex.Common.Components.Services.PbxServices
{
  /// <summary>
  /// Guards call well buttons against repeated clicks.
  /// </summary>
  public interface ICallProgressService
  {
    /// <summary>
    /// To prevent clicking a CW button and trigger same event multiple time. 
    /// For example, due to UI update lag, a user could double click a button and trigger same event twice.
    /// </summary>
    bool IsExecutingClickAction { get; }

    /// <summary>
    /// Starts executing a function
    /// </summary>
    void StartExecutingClickAction();

    /// <summary>
    /// Stops executing a function
    /// </summary>
    void StopExecutingClickAction();
  }
}
