/*
 * Lookless control with no code of its own, so everything it shows comes from its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Controls.SplashScreenLoadingSpinner
{

  public class SplashScreenLoadingSpinnerControl : Control
  {
    public SplashScreenLoadingSpinnerControl()
    {
    }

  }
}
