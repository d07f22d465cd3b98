/*
 * A meter whose template cover grows with MeterValue. Values are capped at Max by coercion, and
 * each change sets the cover's height to the value's share of the holder's current height. Nothing
 * is sized until OnApplyTemplate has found the holder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DrameNix.Common.Controls.VolumeMeter
{
  [TemplatePart(Name = PART_HOLDER, Type = typeof(Grid))]
  [TemplatePart(Name = PART_COVER, Type = typeof(Border))]
  public class VoiceMeterControl : Control
  {
    #region Properties 

    private readonly DoubleAnimation _animation = new DoubleAnimation();
    
    public static readonly DependencyProperty MeterValueProperty = DependencyProperty.Register(
      nameof(MeterValue),
      typeof(int),
      typeof(VoiceMeterControl),
      new PropertyMetadata(0,
        OnValueChanged,
        OnCoerceValueChanged));

    public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
      nameof(Max),
      typeof(int),
      typeof(VoiceMeterControl),
      new PropertyMetadata(0));

    public static readonly DependencyProperty CoverHeightProperty = DependencyProperty.Register(
      nameof(CoverHeight),
      typeof(double),
      typeof(VoiceMeterControl),
      new PropertyMetadata(0.0));

    public int MeterValue
    {
      get => (int) GetValue(MeterValueProperty);
      set => SetValue(MeterValueProperty, value);
    }

    public double CoverHeight
    {
      get => (double) GetValue(CoverHeightProperty);
      set => SetValue(CoverHeightProperty, value);
    }

    public int Max
    {
      get => (int) GetValue(MaxProperty);
      set => SetValue(MaxProperty, value);
    }

    /// <summary>
    /// Caps the value at Max only, with no lower bound. Max has no change callback, so lowering Max
    /// later does not re-cap an existing MeterValue. Values that do not parse as int pass through
    /// unchanged.
    /// </summary>
    private static object OnCoerceValueChanged(DependencyObject d, object baseValue)
    {
      var control = d as VoiceMeterControl;
      if (control != null
          && baseValue != null
          && int.TryParse(baseValue.ToString(), out var newValue))
      {
        return Math.Min(newValue, control.Max);
      }
      return baseValue;
    }


    #endregion

    public VoiceMeterControl()
    {
    }

    #region Template support
    private const string PART_HOLDER = "PART_MeterHolder";
    private const string PART_COVER = "PART_MeterCover";

    private Grid PART_MeterHolder;
    private Border PART_MeterCover;


    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      PART_MeterHolder = GetTemplateChild(PART_HOLDER) as Grid;
      PART_MeterCover = GetTemplateChild(PART_COVER) as Border;
    }

    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as VoiceMeterControl)?.MeterValueChanged((int)args.NewValue);
    }
    #endregion
    

    private void MeterValueChanged(int argsNewValue)
    {
      // A change that arrives before the template is applied is not replayed, and the height
      // catches up on the next value change.
      if (PART_MeterHolder != null)
      {
        // Example: value 30, Max 120 and a holder 200 high give 30 / 120 * 200 = 50. The 1.0
        // factor makes the division floating point, since integer division would give 0 here.
        var targetHeight = argsNewValue * 1.0 / Max * PART_MeterHolder.ActualHeight;

        PART_MeterCover.SetValue(HeightProperty, targetHeight);
      }
    }

  }
}
