/*
 * User control for the exit-application screen; the injecting constructor initializes components,
 * then sets the given view model as data context.
 */
namespace QuabeVia.Components.Settings.Application
{
  using System.Windows.Controls;

  public partial class ExitApplicationView : UserControl
  {
    public ExitApplicationView()
    {
      InitializeComponent();
    }

    public ExitApplicationView(IExitApplicationViewModel exitApplicationViewModel)
      : this()
    {
      DataContext = exitApplicationViewModel;
    }
  }
}
