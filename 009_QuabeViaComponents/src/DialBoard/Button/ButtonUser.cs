/*
 * ButtonUser holds the bindable state of a dial board button: its name, whether it is active, and
 * flags for warning tone, global mute, do-not-disturb and intercom mute. Each setter goes through
 * Prism's SetProperty, which stores the value and raises PropertyChanged only when it differs from
 * the current one. HootButtonUser declares its own IsActive, which hides the inherited one, so
 * which field a binding reads depends on the reference type it goes through.
 */
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CdtState.Models;
using DrameNix.Common.DialPadState.Models;
using Prism.Mvvm;

namespace QuabeVia.Components.DialBoard.Button
{
  public class ButtonUser : BindableBase
  {
    private string _name;
    private bool _isWarningTone;
    private bool _isGlobalMuteActivated;
    private bool _isDnd;
    private bool _isActive;
    private bool _isIcmMuteEnabled;

    /// <summary>
    /// isBeepTone fills IsWarningTone, and the three trailing flags default to false.
    /// </summary>
    public ButtonUser(string name, bool isActive, bool isBeepTone, bool isGlobalMuteActivated = false, bool isDnd = false, bool isIcmMuteEnabled = false)
    {
      Name = name;
      IsActive = isActive;
      IsWarningTone = isBeepTone;
      IsGlobalMuteActivated = isGlobalMuteActivated;
      IsDnd = isDnd;
      IsIcmMuteEnabled = isIcmMuteEnabled;
    }

    public bool IsIcmMuteEnabled
    {
      get => _isIcmMuteEnabled;
      set => SetProperty(ref _isIcmMuteEnabled, value);
    }

    public bool IsActive
    {
      get => _isActive;
      set => SetProperty(ref _isActive, value);
    }

    public string Name
    {
      get => _name;
      set => SetProperty(ref _name, value);
    }

    public bool IsWarningTone
    {
      get => _isWarningTone;
      set => SetProperty(ref _isWarningTone, value);
    }
    public bool IsGlobalMuteActivated
    {
      get => _isGlobalMuteActivated;
      set => SetProperty(ref _isGlobalMuteActivated, value);
    }
    public bool IsDnd
    {
      get => _isDnd;
      set => SetProperty(ref _isDnd, value);
    }
  }

  public class HootButtonUser : ButtonUser
  {
    private bool _isActive;

    /// <summary>
    /// Unlike the base constructor, isActive comes first here, and IsIcmMuteEnabled is not passed
    /// through, so it stays false.
    /// </summary>
    public HootButtonUser(bool isActive, string name, bool isBeepTone,
      bool isGlobalMuteActivated = false, bool isDnd = false) :
      base(name, isActive, isBeepTone, isGlobalMuteActivated, isDnd)
    {
      _isActive = isActive;
    }

    public bool IsActive
    {
      get => _isActive;
      set => SetProperty(ref _isActive, value);
    }
  }
}
