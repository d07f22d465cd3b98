/*
 * Code-behind for the global search control; once loaded, it makes its hosting window borderless,
 * fixed-size and transparent, and makes Escape close that window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace QuabeVia.Components.GlobalSearch
{
   /// <summary>
   /// Interaction logic for GlobalSearchView.xaml
   /// </summary>
   public partial class GlobalSearchView : UserControl, IGlobalSearchView
   {
      public GlobalSearchView()
      {
         InitializeComponent();

         // The hosting window can only be reached after Loaded; Window.GetWindow returns null when
         // the control sits in no window, and then nothing is changed.
         Loaded += OnLoaded;
      }
      private void OnLoaded(object sender, RoutedEventArgs e)
      {
         Window parentWindow = Window.GetWindow(this);
         if (parentWindow != null)
         {
            parentWindow.ResizeMode = ResizeMode.NoResize;
            parentWindow.WindowStyle = WindowStyle.None;
            parentWindow.Background = Brushes.Transparent;

            parentWindow.PreviewKeyDown += (o, args) =>
            {
               if (args.Key == Key.Escape)
               {
                  parentWindow.Close();
                  args.Handled = true;
               }
            };
         }
      }
   }
}
