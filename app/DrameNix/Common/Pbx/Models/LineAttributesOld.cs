/*
 * Holds per-line ring and call settings as bindable properties and logs each user change as a KPI
 * entry with its old and new values. Logging is switched on only by the constructor that copies
 * settings from an extension or from defaults, and only after those first assignments. Ring volume
 * changes go through a throttled subject, so a burst of adjustments produces one entry rather than
 * one per step.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DrariRia.Dto;
using DrameNix.Common.Components.Core;
using NLog;
using Prism.Mvvm;

namespace DrameNix.Common.Pbx.Models
{
  [Obsolete]
  public class LineAttributesOld : BindableBase, ICloneable
  {
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private string _ringtone;
    private string _ringCadence;
    private int _ringVolume;
    private bool _holdRecallEnabled;
    private bool _iHoldRecallEnabled;
    private bool _uHoldRecallEnabled;
    private bool _buttonBoardFloatEnabled;
    private bool _toastMessageEnabled;
    /// <summary>
    /// Readonly and set only in the copying constructor, so instances made with the parameterless
    /// constructor never log.
    /// </summary>
    private readonly bool _startLoggingKpi;
    /// <summary>
    /// Volume before the first change of a pending burst; null means no burst is pending.
    /// </summary>
    private string _oldRingVolume;
    private bool _priority;
    private bool _privacy;
    private int _volume;
    private bool _allowPopup;
    private bool _allowFloat;
    private readonly Subject<string> _volumeObservable = new Subject<string>();

    public LineAttributesOld()
    {
      // Emits only after one second without new values; for 5 to 6 to 7 within a second, a single
      // entry logs old 5 and new 7, then the stored old value is reset.
      _volumeObservable.Throttle(TimeSpan.FromMilliseconds(1000))
                       .Subscribe(vol =>
                                  {
                                    Logger.LogKpi("PbxRingVolume", _oldRingVolume, vol);
                                    _oldRingVolume = null;
                                  });
    }

    public LineAttributesOld(ExtensionInfo extension, LineAttributesOld defaultSettings)
      : this()
    {
      // Each value comes from the extension when both it and the property are non-null, otherwise
      // from defaultSettings, which is then read and must not be null; Volume, RingVolume,
      // AllowFloat, AllowPopup and HoldRecallEnabled are not copied.
      Ringtone = extension?.Ringtone ?? defaultSettings.Ringtone;
      RingCadence = extension?.RingCadence ?? defaultSettings.RingCadence;
      IHoldRecallEnabled = extension?.IHoldRecallEnabled ?? defaultSettings.IHoldRecallEnabled;
      UHoldRecallEnabled = extension?.UHoldRecallEnabled ?? defaultSettings.UHoldRecallEnabled;
      ButtonBoardFloatEnabled = extension?.ButtonBoardFloatEnabled ?? defaultSettings.ButtonBoardFloatEnabled;
      ToastMessageEnabled = extension?.ToastMessageEnabled ?? defaultSettings.ToastMessageEnabled;
      Priority = extension?.Priority ?? defaultSettings.Priority;
      Privacy = extension?.Privacy ?? defaultSettings.Privacy;
      // Enabled last so the copied values above are not logged as user changes.
      _startLoggingKpi = true;
    }

    public bool AllowFloat
    {
      get { return _allowFloat; }
      set
      {
        // The check runs before SetProperty, so the logged old value is still the stored one.
        if (_startLoggingKpi && value != _allowFloat)
        {
          Logger.LogKpi("Float", _allowFloat.ToString(), value.ToString());
        }
        SetProperty(ref _allowFloat, value);
      }
    }

    public bool AllowPopup
    {
      get { return _allowPopup; }
      set
      {
        if (_startLoggingKpi && value != _allowPopup)
        {
          Logger.LogKpi("PopUp", _allowPopup.ToString(), value.ToString());
        }
        SetProperty(ref _allowPopup, value);
      }
    }

    public bool Priority
    {
      get { return _priority; }
      set
      {
        if (_startLoggingKpi && value != _priority)
        {
          Logger.LogKpi("Priority", _priority.ToString(), value.ToString());
        }
        SetProperty(ref _priority, value);
      }
    }

    public bool Privacy
    {
      get { return _privacy; }
      set
      {
        if (_startLoggingKpi && value != _privacy)
        {
          Logger.LogKpi("Privacy", _privacy.ToString(), value.ToString());
        }
        SetProperty(ref _privacy, value);
      }
    }

    public int Volume
    {
      get { return _volume; }
      set
      {
        if (_startLoggingKpi && value != _volume)
        {
          Logger.LogKpi("Volume", _volume.ToString(), value.ToString());
        }

        SetProperty(ref _volume, value);
      }
    }

    public string Ringtone
    {
      get { return _ringtone; }
      set
      {
        // string.Equals treats two nulls as equal and compares ordinally, so only a real text
        // change is logged, including a change to or from null.
        if (_startLoggingKpi && !string.Equals(_ringtone, value))
        {
          Logger.LogKpi("Ringtone", _ringtone, value);
        }
        SetProperty(ref _ringtone, value);
      }
    }

    public string RingCadence
    {
      get { return _ringCadence; }
      set
      {
        if (_startLoggingKpi && !string.Equals(_ringCadence, value))
        {
          Logger.LogKpi("RingCadence", _ringCadence, value);
        }
        SetProperty(ref _ringCadence, value);
      }
    }

    public int RingVolume
    {
      get { return _ringVolume; }
      set
      {
        if (_startLoggingKpi && _ringVolume != value)
        {
          // Only the first change in a burst captures the old value; later steps keep it, so the
          // throttled entry spans the whole burst.
          if (_oldRingVolume == null)
          {
            _oldRingVolume = _ringVolume.ToString();
          }

          // Pushes the new value as text; the entry is written later by the throttled
          // subscription, not here.
          _volumeObservable.OnNext(value.ToString());
        }

        SetProperty(ref _ringVolume, value);
      }
    }

    public bool HoldRecallEnabled
    {
      get { return _holdRecallEnabled; }
      set
      {
        if (_startLoggingKpi && _holdRecallEnabled != value)
        {
          Logger.LogKpi("HoldRecallEnabled", _holdRecallEnabled.ToString(), value.ToString());
        }

        SetProperty(ref _holdRecallEnabled, value);
      }
    }

    public bool IHoldRecallEnabled
    {
      get { return _iHoldRecallEnabled; }
      set
      {
        if (_startLoggingKpi && _iHoldRecallEnabled != value)
        {
          Logger.LogKpi("IHoldRecallEnabled", _iHoldRecallEnabled.ToString(), value.ToString());
        }

        SetProperty(ref _iHoldRecallEnabled, value);
      }
    }

    public bool UHoldRecallEnabled
    {
      get { return _uHoldRecallEnabled; }
      set
      {
        if (_startLoggingKpi && _uHoldRecallEnabled != value)
        {
          Logger.LogKpi("UHoldRecallEnabled", _uHoldRecallEnabled.ToString(), value.ToString());
        }

        SetProperty(ref _uHoldRecallEnabled, value);
      }
    }

    public bool ButtonBoardFloatEnabled
    {
      get { return _buttonBoardFloatEnabled; }
      set
      {
        if (_startLoggingKpi && _buttonBoardFloatEnabled != value)
        {
          Logger.LogKpi("ButtonBoardFloatEnabled", _buttonBoardFloatEnabled.ToString(), value.ToString());
        }

        SetProperty(ref _buttonBoardFloatEnabled, value);
      }
    }

    public bool ToastMessageEnabled
    {
      get { return _toastMessageEnabled; }
      set
      {
        if (_startLoggingKpi && _toastMessageEnabled != value)
        {
          Logger.LogKpi("ToastMessageEnabled", _toastMessageEnabled.ToString(), value.ToString());
        }

        SetProperty(ref _toastMessageEnabled, value);
      }
    }

    public object Clone()
    {
      // Shallow copy: the clone shares the volume subject whose subscription was made for the
      // source instance, and keeps its logging flag.
      return MemberwiseClone();
    }
  }
}
