/*
 * Holds two small data types: a wrapper for a reference string, and a list of those wrappers that
 * starts empty. It also holds the code-behind for the path viewer control. Once loaded, the
 * control gives its host window a single border and a transparent background and fixes its size at
 * 660 by 540.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.ErrorHandling
{
	public class C9Ref
	{
		public string C9RefNum { get; }
		public C9Ref(string c9refNum)
		{
			C9RefNum = c9refNum;
		}
	}
	public class ParticipantsDto
	{
		public IList<C9Ref> Participants { get; }

		public ParticipantsDto()
		{
			Participants = new List<C9Ref>();
		}
	}
	/// <summary>
	/// Interaction logic for PathDisplayer.xaml
	/// </summary>
	public partial class PathDisplayer : UserControl
	{
		public PathDisplayer()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			var window = Window.GetWindow(this);

			// Window.GetWindow returns null when the control is not hosted in a window, and then
			// nothing is changed.
			if (window != null)
			{
				window.WindowStyle                  = WindowStyle.SingleBorderWindow;
				// Setting the minimum and maximum sizes to the same values keeps the window from
				// being resized.
				window.MaxHeight                    = 540;
				window.MaxWidth                     = 660;
				window.MinHeight                    = 540;
				window.MinWidth                     = 660;
				window.Background                   = System.Windows.Media.Brushes.Transparent;
			}
		}
	}
}
