/*
 * Code-behind for the function keys view, which can be docked or stand alone in its own window.
 * When an undocked instance loads, it looks for the docked instance named FunctionKeysViewDocked
 * in the owner window. It then sizes and places its host window exactly over that instance, so the
 * floating copy opens where the docked one sits. It also lets the user drag the window with the
 * left mouse button while the view is not docked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.DialBoard
{
    public partial class FunctionKeysView
    {
        public static readonly DependencyProperty IsDockedProperty = DependencyProperty.Register(
            nameof(IsDocked),
            typeof(bool),
            typeof(FunctionKeysView),
            new FrameworkPropertyMetadata(false)
        );

        public FunctionKeysView()
        {
            Loaded += OnLoaded;
            InitializeComponent();
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Docked instances leave their host window alone.
            if (this.IsDocked)
            {
                return;
            }
            
            var window = Window.GetWindow(this);
            if (window is not null)
            {
                var docked = TreeHelper.FindChild<FunctionKeysView>(window.Owner, "FunctionKeysViewDocked");
                
                if (docked is not null)
                {
                    window.Height = docked.ActualHeight;
                    window.Width = docked.ActualWidth;

                    // PointToScreen gives device pixels, while Window.Top and Left use
                    // device-independent units; at 150% scaling, a screen point (300,150) becomes
                    // (200,100).
                    var loc = docked.PointToScreen(new Point(0, 0));
                    var source = PresentationSource.FromVisual(docked);
                    if (source?.CompositionTarget is not null)
                    {
                        loc = source.CompositionTarget.TransformFromDevice.Transform(loc);
                    }

                    window.Top = loc.Y;
                    window.Left = loc.X;
                }
                
                window.MouseDown += (o, args) =>
                {
                    // IsDocked is read at click time, so a view docked after loading stops
                    // dragging its window.
                    if (!IsDocked && args.ChangedButton == MouseButton.Left)
                    {
                        window.DragMove();
                    }
                };
            }
        }

        public bool IsDocked
        {
            get => (bool)this.GetValue(IsDockedProperty);
            set => this.SetValue(IsDockedProperty, value);
        }
    }
}
