/*
 * Lets the user drag a border sideways to change another element's width, keeping it between
 * MinWidth and 200 less than the main window's width. Mouse down captures the mouse and records
 * the start point. Moves with the left button held adjust the width, and mouse up ends the drag. A
 * main-window size change also re-clamps the width.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Transcription
{
	[ExcludeFromCodeCoverage]
	public class DragToResizeBehavior : Behavior<Border>
	{
		private bool _startDragging;
		private Point _dragPoint;

		public DragToResizeBehavior()
		{
			MinWidth = 250;
		}

		public double MinWidth { get; set; }

		public FrameworkElement ResizeTarget
		{
			get { return (FrameworkElement)GetValue(ResizeTargetProperty); }
			set { SetValue(ResizeTargetProperty, value); }
		}

		public static readonly DependencyProperty ResizeTargetProperty =
			DependencyProperty.Register("ResizeTarget", typeof(FrameworkElement), typeof(DragToResizeBehavior), new PropertyMetadata(null));

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
			AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
			AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;

			Application.Current.MainWindow.SizeChanged += MainWindowOnSizeChanged;
		}

		void MainWindowOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
		{
			var windowWidth = Application.Current.MainWindow.ActualWidth;

			// For example, a window 1000 wide and a target 900 wide gives max(250, 800) = 800. A
			// window 400 wide gives max(250, 200) = 250, so MinWidth wins.
			if (ResizeTarget.Width > windowWidth - 200)
				ResizeTarget.Width = System.Math.Max(MinWidth, windowWidth - 200);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.PreviewMouseDown -= AssociatedObjectOnPreviewMouseDown;
			AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
			AssociatedObject.PreviewMouseUp -= AssociatedObjectOnPreviewMouseUp;
		}

		void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			if (ResizeTarget == null)
				return;

			_startDragging = true;
			// Capturing keeps move events arriving even when the pointer leaves the border
			// mid-drag.
			Mouse.Capture(AssociatedObject);
			_dragPoint = mouseButtonEventArgs.GetPosition(AssociatedObject);
		}

		void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs mouseEventArgs)
		{
			if (_startDragging && mouseEventArgs.LeftButton == MouseButtonState.Pressed)
			{
				var currentPosition = mouseEventArgs.GetPosition(AssociatedObject);
				// The sign is flipped so the target grows as the pointer moves left. A 30-pixel
				// move left gives a delta of +30 and a target 30 wider.
				var delta = (currentPosition.X - _dragPoint.X) * -1;
				var newWidth = ResizeTarget.Width + delta;
				var windowWidth = Application.Current.MainWindow.ActualWidth;

				// The upper bound is applied before MinWidth, so on a narrow window MinWidth wins.
				if (newWidth > windowWidth - 200)
					newWidth = windowWidth - 200; 

				if (newWidth < MinWidth)
					newWidth = MinWidth;

				ResizeTarget.Width = newWidth;
			}
		}

		void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			_startDragging = false;
			AssociatedObject.ReleaseMouseCapture();
		}
	}
}
