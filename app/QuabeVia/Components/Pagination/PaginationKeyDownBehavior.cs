/*
 * Keyboard and selection behavior for a ListBox of pages. Up and Down, caught in PreviewKeyDown,
 * move between pages through the pagination service and mark the event handled, so the ListBox's
 * own arrow-key navigation does not run. Return applies the service's selected page and closes the
 * pagination panel through the main view model. Binding a new SelectedItem scrolls it into view,
 * and a change of PageOpen to false clears the service's selected page. Key presses are ignored
 * while no pagination service is bound.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.DialBoard;

namespace QuabeVia.Components.Pagination
{
	[ExcludeFromCodeCoverage]
	public class PaginationKeyDownBehavior : Behavior<ListBox>
	{
		/// <summary>
		/// Used only on Return, to set PaginationOpen to false.
		/// </summary>
		public static readonly DependencyProperty MainViewModelProperty = DependencyProperty.Register(
			"MainViewModel", typeof(MainViewModel), typeof(PaginationKeyDownBehavior), new PropertyMetadata(null));

		public static readonly DependencyProperty PaginationServiceProperty = DependencyProperty.Register(
		"PaginationService", typeof(IPaginationService), typeof(PaginationKeyDownBehavior), new PropertyMetadata(null));

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
			"SelectedItem", typeof(IPage), typeof(PaginationKeyDownBehavior),
			new PropertyMetadata(null, SelectionPropertyChangedCallback));

		public static readonly DependencyProperty PageOpenProperty = DependencyProperty.Register(
			"PageOpen", typeof(bool), typeof(PaginationKeyDownBehavior),
			new PropertyMetadata(false, PropertyChangedCallback));


		/// <summary>
		/// Runs only when PageOpen actually changes, so the default false alone never clears
		/// anything.
		/// </summary>
		private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as PaginationKeyDownBehavior)?.SetFocus((bool)e.NewValue);
		}

		public void SetFocus(bool isOpen)
		{
			// Opening does nothing; only closing resets the service's selection.
			if (!isOpen)
			{
				PaginationService.SelectedPage = null;
			}
		}

		private static void SelectionPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as PaginationKeyDownBehavior)?.RefreshSelectedItem(e.OldValue as IPage, e.NewValue as IPage);
		}

		private void RefreshSelectedItem(IPage oldValue, IPage newValue)
		{
			// A null new value, meaning the selection was cleared, causes no scrolling.
			if (oldValue != newValue)
			{
				if (newValue != null)
				{
					AssociatedObject.ScrollIntoView(newValue);
				}
			}
		}

		public IPage SelectedItem
		{
			get { return (IPage)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public IPaginationService PaginationService
		{
			get { return (IPaginationService)GetValue(PaginationServiceProperty); }
			set { SetValue(PaginationServiceProperty, value); }
		}

		public MainViewModel MainViewModel
		{
			get { return (MainViewModel)GetValue(MainViewModelProperty); }
			set { SetValue(MainViewModelProperty, value); }
		}

		public bool PageOpen
		{
			get { return (bool)GetValue(PageOpenProperty); }
			set { SetValue(PageOpenProperty, value); }
		}
		
		protected override void OnAttached()
		{
			base.OnAttached();
			// PreviewKeyDown tunnels, so arrow keys reach this handler before the ListBox uses
			// them to move its selection.
			AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;
		}

		private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
		{
			if (PaginationService == null)
			{
				return;
			}

			if (e.Key == Key.Down)
			{
				// Passes true for Down and false for Up; how the service interprets the flag is up
				// to the service.
				PaginationService.PageNavigation(true);
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				PaginationService.PageNavigation(false);
				e.Handled = true;
			}
			else if (e.Key == Key.Return)
			{
				// Return with no selected page does nothing and leaves the event unhandled.
				if (PaginationService.SelectedPage != null)
				{
					PaginationService.UpdatePageOne(PaginationService.SelectedPage);
					MainViewModel.PaginationOpen = false;
				}
			}
		}

		protected override void OnDetaching()
		{
			// Removes the handler that OnAttached added.
			AssociatedObject.PreviewKeyDown -= AssociatedObjectOnKeyDown;
			base.OnDetaching();
		}
	}
}
