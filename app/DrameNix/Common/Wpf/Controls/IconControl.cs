// Stands in for the icon control that the group settings page (GroupsView.xaml) places in its buttons
// and that no part holds: it draws the icon named by Icon in the Foreground brush, from a Geometry
// resource of that name, or a cross for Close when no such resource is found.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrameNix.Common.Wpf.Controls
{
    public class IconControl : Control
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(string), typeof(IconControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = new Size(ActualWidth, ActualHeight);
            if (TryFindResource(Icon ?? string.Empty) is Geometry geometry)
            {
                var bounds = geometry.Bounds;
                if (bounds.IsEmpty || bounds.Width == 0 || bounds.Height == 0)
                    return;
                drawingContext.PushTransform(new MatrixTransform(size.Width / bounds.Width, 0, 0, size.Height / bounds.Height,
                    -bounds.X * size.Width / bounds.Width, -bounds.Y * size.Height / bounds.Height));
                drawingContext.DrawGeometry(Foreground, null, geometry);
                drawingContext.Pop();
            }
            else if (Icon == "Close")
            {
                var pen = new Pen(Foreground, 1.5);
                drawingContext.DrawLine(pen, new Point(0, 0), new Point(size.Width, size.Height));
                drawingContext.DrawLine(pen, new Point(size.Width, 0), new Point(0, size.Height));
            }
        }
    }
}
