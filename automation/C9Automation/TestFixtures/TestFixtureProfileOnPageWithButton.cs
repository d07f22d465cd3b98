/*
 * Describes a button placed on a page as a test fixture profile, built up through chained calls
 * that each return the concrete profile type TP. Each setter hands a lambda to SetParameter, which
 * is defined in the base class. Most button settings are kept as nullable values so that a setting
 * never chosen stays distinguishable from one set explicitly. ToUserButtonArr then converts the
 * profile into a userButtonArr, filling defaults for unset values. Duplicate copies every button
 * field onto the copy produced by the base class.
 */
using System;
using C9Automation.Tools;
using DrariRia.Dto;
using DrameNix.Common.Automation;

namespace C9Automation.TestFixtures
{
  /// <summary>
  /// TP must be the deriving class itself, so every fluent method returns the caller's own concrete
  /// type and chains can continue without casts.
  /// </summary>
  public abstract class TestFixtureProfileOnPageWithButton<T, TP> : TestFixtureProfileOnPage<T, TP>
    where T : ITestFixture
    where TP : TestFixtureProfileOnPageWithButton<T, TP>, new()
  {
    /// <summary>
    /// VcId and VcInstId are plain ints, so a profile that never sets them passes 0 for both into
    /// ToUserButtonArr.
    /// </summary>
    internal int VcId { get; set; }
    internal int VcInstId { get; set; }
    internal SpeakerType SpeakerPosition { get; set; } = SpeakerType.Microphone;
    internal string ButtonLabel { get; set; }

    /// <summary>
    /// A null here means unset; ToUserButtonArr replaces each null with a fixed default rather than
    /// sending it on.
    /// </summary>
    internal bool? AllowFloat { get; set; }
    internal bool? AutoAnswer { get; set; }
    internal bool? AllowPopUp { get; set; }
    internal bool? Priority { get; set; }
    internal int? RingToneVolume { get; set; }
    internal bool? AutoSignal { get; set; }
    internal bool? IsLatching { get; set; }
    internal RingTone? RingTone { get; set; } = null;
    internal RingCadence? RingCadence { get; set; } = null;
    internal ReceiveCallMode? ReceiveCallMode { get; set; } = null;
    internal DeviceType? PreferredAudioDevice { get; set; } = null;

    protected TestFixtureProfileOnPageWithButton() : base()
    {
    }

    #region Duplicate
    public override TestFixtureProfile<T, TP> Duplicate()
    {
      // The cast only succeeds if the base Duplicate creates an instance of this derived type,
      // which the new() constraint on TP makes possible.
      var profile = (TestFixtureProfileOnPageWithButton<T, TP>)base.Duplicate();
      profile.VcId = VcId;
      profile.VcInstId = VcInstId;
      profile.SpeakerPosition = SpeakerPosition;
      // The null-conditional operator keeps a missing label null on the copy instead of throwing.
      profile.ButtonLabel = ButtonLabel?.Duplicate();
      profile.AllowFloat = AllowFloat;
      profile.AutoAnswer = AutoAnswer;
      profile.AutoSignal = AutoSignal;
      profile.AllowPopUp = AllowPopUp;
      profile.Priority = Priority;
      profile.RingToneVolume = RingToneVolume;
      profile.IsLatching = IsLatching;
      profile.RingTone = RingTone;
      profile.RingCadence = RingCadence;
      profile.ReceiveCallMode = ReceiveCallMode;
      profile.PreferredAudioDevice = PreferredAudioDevice;
      return profile;
    }
    #endregion

    #region Parameters

    public TP UsingVcId(int vcId)
    {
      // Every parameter method follows this shape: the assignment is wrapped in a lambda and
      // passed to SetParameter, and its TP result is returned for chaining.
      return SetParameter(profile => profile.VcId = vcId);
    }

    public TP UsingVcInstId(int vcInstId)
    {
      return SetParameter(profile => profile.VcInstId = vcInstId);
    }

    /// <summary>
    /// Sets both identifiers inside one lambda, so they are applied through a single SetParameter
    /// call.
    /// </summary>
    public TP UsingVirtualConnection(int vcId, int vcInstId)
    {
      return SetParameter(profile =>
      {
        profile.VcId = vcId;
        profile.VcInstId = vcInstId;
      });
    }

    public TP WithButtonLabel(string buttonLabel)
    {
      return SetParameter(profile => profile.ButtonLabel = buttonLabel);
    }

    public TP WithSpeakerPosition(SpeakerType speakerPosition)
    {
      return SetParameter(profile => profile.SpeakerPosition = speakerPosition);
    }

    /// <summary>
    /// Calling without an argument sets the flag to true; passing false stores an explicit false,
    /// which is not the same as leaving it null.
    /// </summary>
    public TP WithAllowFloat(bool allowFloat = true)
    {
      return SetParameter(profile => profile.AllowFloat = allowFloat);
    }

    public TP WithAutoAnswer(bool autoAnswer = true)
    {
      return SetParameter(profile => profile.AutoAnswer = autoAnswer);
    }

    public TP WithAutoSignal(bool allowSignal = true)
    {
      return SetParameter(profile => profile.AutoSignal = allowSignal);
    }

    public TP WithAllowPopUp(bool allowPopup = true)
    {
      return SetParameter(profile => profile.AllowPopUp = allowPopup);
    }

    public TP WithPriority(bool priority = true)
    {
      return SetParameter(profile => profile.Priority = priority);
    }

    /// <summary>
    /// Any int is stored unchanged; no range is checked here.
    /// </summary>
    public TP WithRingToneVolume(int ringToneVolume)
    {
      return SetParameter(profile => profile.RingToneVolume = ringToneVolume);
    }

    public TP WithIsLatching(bool isLatching = true)
    {
      return SetParameter(profile => profile.IsLatching = isLatching);
    }

    public TP WithRingTone(RingTone ringTone)
    {
      return SetParameter(profile => profile.RingTone = ringTone);
    }

    public TP WithRingCadence(RingCadence ringCadence)
    {
      return SetParameter(profile => profile.RingCadence = ringCadence);
    }

    public TP WithReceiveCallMode(ReceiveCallMode receiveCallMode)
    {
      return SetParameter(profile => profile.ReceiveCallMode = receiveCallMode);
    }

    public TP WithAudioDevicePreferred(DeviceType device)
    {
      return SetParameter(profile => profile.PreferredAudioDevice = device);
    }
    #endregion

    /// <summary>
    /// For example, a profile configured only with WithPriority() yields Priority true, AllowFloat
    /// true, AutoAnswer true, AllowPopUp false and RingToneVolume 50. It also gets ringtone
    /// PresetRingTone1, cadence Normal, the Microphone speaker position and an empty label.
    /// </summary>
    internal userButtonArr ToUserButtonArr() {
      return new userButtonArr() {
        SpeakerPosition = (int)SpeakerPosition,
        AllowFloat = AllowFloat ?? true,
        AutoAnswer = AutoAnswer ?? true,
        AllowPopUp = AllowPopUp ?? false,
        Priority = Priority ?? false,
        RingToneVolume = RingToneVolume ?? 50,
        AutoSignal = AutoSignal ?? false,
        IsLatching = IsLatching ?? false,
        RingTone = (RingTone ?? DrameNix.Common.Automation.RingTone.PresetRingTone1).ToRingToneString(),
        RingCadence = (RingCadence ?? DrameNix.Common.Automation.RingCadence.Normal).ToRingCadenceString(),
        ReceiveCallState = (ReceiveCallMode.HasValue) ? ReceiveCallMode.Value.ToReceiveCallState() : ReceiveCallState.None,
        AudioDevicePreferred = (PreferredAudioDevice.HasValue) ? PreferredAudioDevice.Value.ToAudioPreferredDevice() : AudioDevicePreferred.None,
        ButtonLabel = ButtonLabel ?? string.Empty,
        VcId = VcId,
        VcInstId = VcInstId
      };
    }

    /// <summary>
    /// Ignores all button settings and only records the given id with the Button item type.
    /// </summary>
    internal override Item ToItem(string itemId)
    {
      return new Item() { Type = ItemType.Button, ItemId = itemId };
    }
  }
}
