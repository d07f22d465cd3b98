/*
 * A slim meter drawn with two template Paths. The cover's height is the part of the holder that is
 * left unfilled, so the cover shrinks as MeterValue rises. MeterValue is capped at Max by
 * coercion. Stretch, Data and Fill are dependency properties with no logic of their own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using C9Theme;
using Path = System.Windows.Shapes.Path;

namespace DrameNix.Common.Controls.VolumeMeterSlim
{
  [TemplatePart(Name = PART_HOLDER, Type = typeof(Path))]
  [TemplatePart(Name = PART_COVER, Type = typeof(Path))]
  public class VolumeMeterSlimControl : Control
  {
    #region Properties 

    private readonly DoubleAnimation _animation = new DoubleAnimation();

    public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
      "Stretch",
      typeof(Stretch),
      typeof(VolumeMeterSlimControl),
      new PropertyMetadata(Stretch.None));

    public static readonly DependencyProperty MeterValueProperty = DependencyProperty.Register(
      nameof(MeterValue),
      typeof(int),
      typeof(VolumeMeterSlimControl),
      new PropertyMetadata(0,
        OnValueChanged,
        OnCoerceValueChanged));

    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
      "Data",
      typeof(Geometry),
      typeof(VolumeMeterSlimControl),
      new PropertyMetadata(null));

    /// <summary>
    /// The default is looked up once, when the class is first initialised, from the running
    /// Application's resources. Application.Current and the accent brush resource must therefore
    /// exist by then, and all instances share that one default brush.
    /// </summary>
    public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
      "Fill",
      typeof(object),
      typeof(VolumeMeterSlimControl),
      new PropertyMetadata(Application.Current.FindResource(MetroPalette.AccentBrush)));

    public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
      nameof(Max),
      typeof(int),
      typeof(VolumeMeterSlimControl),
      new PropertyMetadata(0));

    public static readonly DependencyProperty CoverHeightProperty = DependencyProperty.Register(
      nameof(CoverHeight),
      typeof(double),
      typeof(VolumeMeterSlimControl),
      new PropertyMetadata(0.0));

    public Stretch Stretch
    {
      get => (Stretch) GetValue(StretchProperty);
      set => SetValue(StretchProperty, value);
    }

    public Geometry Data
    {
      get => (Geometry) GetValue(DataProperty);
      set => SetValue(DataProperty, value);
    }

    public object Fill
    {
      get => (Brush) GetValue(FillProperty);
      set => SetValue(FillProperty, value);
    }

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
    /// Caps the value at Max only, with no lower bound. Max has no change callback, so changing it
    /// does not re-cap the current value. Values that are not int pass through unchanged.
    /// </summary>
    private static object OnCoerceValueChanged(DependencyObject d, object baseValue)
    {
      var control = d as VolumeMeterSlimControl;
      if (control != null
          && baseValue != null
          && int.TryParse(baseValue.ToString(), out var newValue))
      {
        return Math.Min(newValue, control.Max);
      }
      return baseValue;
    }


    #endregion

    public VolumeMeterSlimControl()
    {
    }

    #region Template support
    private const string PART_HOLDER = "PART_MeterHolder";
    private const string PART_COVER = "PART_MeterCover";

    private Path PART_MeterHolder;
    private Path PART_MeterCover;


    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      PART_MeterHolder = GetTemplateChild(PART_HOLDER) as Path;
      PART_MeterCover = GetTemplateChild(PART_COVER) as Path;
    }

    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as VolumeMeterSlimControl)?.MeterValueChanged((int)args.NewValue);
    }
    #endregion


    /// <summary>
    /// A change that arrives before the template is applied is dropped, and the cover catches up on
    /// the next value change.
    /// </summary>
    private void MeterValueChanged(int argsNewValue)
    {
      if (PART_MeterHolder != null)
      {
        // Example: value 30, Max 120 and a holder 200 high give 0.25. The cover is then 200 - 0.25
        // * 200 = 150, leaving a quarter of the holder uncovered. When the value equals Max the
        // cover height is 0.
        var currentHeightPercentage = argsNewValue / (double) Max;
        var targetHeight = PART_MeterHolder.ActualHeight - currentHeightPercentage * PART_MeterHolder.ActualHeight;

        PART_MeterCover.SetValue(HeightProperty, targetHeight);
      }
    }

  }
}
