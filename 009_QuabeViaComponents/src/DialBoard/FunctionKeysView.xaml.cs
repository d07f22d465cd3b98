/*
 * Code-behind for a function keys panel that exists both docked in a main window and as a floating
 * copy in its own window. When the floating copy loads, its window is sized and placed exactly
 * over the docked copy, which is found by name in the owner window. Left-button drags on the
 * floating window move it.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Interaction logic for FunctionKeysView.xaml
    /// </summary>
    public partial class FunctionKeysView
    {
        public static readonly DependencyProperty IsDockedProperty = DependencyProperty.Register(
            "IsDocked",
            typeof(bool),
           typeof(FunctionKeysView),
            new FrameworkPropertyMetadata(false));

        public FunctionKeysView()
        {
            Loaded += OnLoaded;
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsDocked)
            {
                return;
            }

            var parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                var dockedView = TreeHelper.FindChild<FunctionKeysView>(parentWindow.Owner, "FunctionKeysViewDocked");
                if (dockedView != null)
                {
                    parentWindow.Height = dockedView.ActualHeight;
                    parentWindow.Width = dockedView.ActualWidth;

                    // PointToScreen returns device pixels, while Window.Top and Left use
                    // device-independent units, so the point is converted back with the
                    // composition target's transform. At 150% scaling, a screen point of (300,
                    // 150) becomes (200, 100).
                    var position = dockedView.PointToScreen(new Point(0, 0));
                    var source = PresentationSource.FromVisual(dockedView);
                    if (source?.CompositionTarget != null)
                    {
                        position = source.CompositionTarget.TransformFromDevice.Transform(position);
                    }
                    parentWindow.Top = position.Y;
                    parentWindow.Left = position.X;
                }

                parentWindow.MouseDown += (o, args) =>
                    {
                        // IsDocked is re-read on each click, so dragging stops working if the view
                        // becomes docked later.
                        if (!IsDocked && args.ChangedButton == System.Windows.Input.MouseButton.Left)
                        parentWindow.DragMove();
                    };
            }
        }

        public bool IsDocked 
        {
            get { return (bool)GetValue(IsDockedProperty); }
            set { SetValue(IsDockedProperty, value); }
        }
    }
}
