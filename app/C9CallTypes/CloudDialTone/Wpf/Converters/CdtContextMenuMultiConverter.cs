/*
 * Picks the context menu for a cloud dial tone button from a multi-binding. values[0] must be a
 * bool saying whether the button sits in the docked pane, or the result is null. Docked buttons
 * reuse the menu in values[4], placed left of the border in values[2], opened per values[1] and
 * bound to values[5]. Other buttons get the menu in values[3] or a newly built one.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Wpf.Utility;
using DrameNix.Common.Automation;
using DrameNix.Common.Converters;

namespace C9CallTypes.CloudDialTone.Wpf.Converters
{
  public class CdtContextMenuMultiConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values == null)
      {
        return null;
      }

      bool IsFromCdtDockedPane;
      var rawValue = values[0];
      if (rawValue is bool b)
      {
        IsFromCdtDockedPane = b;
      }
      else
      {
        return null;
      }

      if (IsFromCdtDockedPane)
      {
        if (values[4] is not ContextMenu ctxMenu)
        {
          return null;
        }
        ctxMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
        // values[2] is cast directly, so a bound value that is not a C9Border throws here.
        ctxMenu.PlacementTarget = (C9Border)values[2];
        ctxMenu.IsOpen = (bool)values[1];
        ctxMenu.DataContext = values[5];
        return ctxMenu;
      }

      var cdtCtxMenu = values[3] as ContextMenu;
      if (cdtCtxMenu != null)
      {
        return cdtCtxMenu;
      }
      // Each call without a menu in values[3] builds a new CdtButtonRightClickMenu and returns its
      // menu.
      var cdtRightClickMenu = new CdtButtonRightClickMenu();
      return cdtRightClickMenu.CdtLineAppearanceContextMenu;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
