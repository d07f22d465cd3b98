/*
 * Attaches keyboard page navigation to a ListBox of pages and keeps it in step with bindable
 * state. Up and Down are caught in the preview phase and passed to the pagination service. Return
 * applies the service's selected page and closes the pagination view through the main view model.
 * A change to the bound selected item scrolls the list to that item, and setting PageOpen to false
 * clears the service's selected page. The key handler is subscribed on attach and removed on
 * detach.
 */
using System.Windows;
using System.Windows.Input;
using DrameNix.Common.Components.Pagination;
using QuabeVia.Components.DialBoard;
using System.Windows.Interactivity;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Pagination
{
    [ExcludeFromCodeCoverage]
    public class PaginationKeyDownBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// The dependency properties below are set by binding; each CLR property further down only
        /// wraps GetValue and SetValue on one of them.
        /// </summary>
        public static readonly DependencyProperty MainViewModelProperty =
    DependencyProperty.Register(nameof(MainViewModel), typeof(MainViewModel),
        typeof(PaginationKeyDownBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty PaginationServiceProperty =
                DependencyProperty.Register(nameof(PaginationService), typeof(IPaginationService), typeof(PaginationKeyDownBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem),
                typeof(IPage), typeof(PaginationKeyDownBehavior),
                new PropertyMetadata(null, SelectionPropertyChangedCallback));

        public static readonly DependencyProperty PageOpenProperty =
            DependencyProperty.Register(nameof(PageOpen), typeof(bool), typeof(PaginationKeyDownBehavior),
                new PropertyMetadata(false, PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PaginationKeyDownBehavior)?.SetFocus((bool)e.NewValue);
        }

        public void SetFocus(bool isOpen)
        {
            // Only the false value acts: closing the view clears the service's selection, so a
            // later Return press finds no selected page and does nothing.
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
            // Scrolling is skipped when the selection is cleared or set to the item it already
            // holds.
            if (oldValue != newValue && newValue != null)
            {
                AssociatedObject.ScrollIntoView(newValue);
            }
        }

        public IPage SelectedItem
        {
            get => (IPage)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public IPaginationService PaginationService
        {
            get => (IPaginationService)GetValue(PaginationServiceProperty);
            set => SetValue(PaginationServiceProperty, value);
        }

        public MainViewModel MainViewModel
        {
            get => (MainViewModel)GetValue(MainViewModelProperty);
            set => SetValue(MainViewModelProperty, value);
        }

        public bool PageOpen
        {
            get => (bool)GetValue(PageOpenProperty);
            set => SetValue(PageOpenProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewKeyDown tunnels before the ListBox's own key handling, so marking Up and Down
            // as handled stops the ListBox from moving its own selection while the service changes
            // pages.
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;
        }

        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            // With no bound service, no key is handled and the ListBox keeps its normal behavior.
            if (PaginationService == null)
            {
                return;
            }
            if (e.Key == Key.Down)
            {
                // Down passes true and Up passes false; the service decides what each direction
                // means.
                PaginationService.PageNavigation(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                PaginationService.PageNavigation(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Return && PaginationService.SelectedPage != null)
            {
                // Return is not marked handled, so it still reaches the ListBox after the page is
                // applied and the view is closed.
                PaginationService.UpdatePageOne(PaginationService.SelectedPage, false);
                MainViewModel.PaginationOpen = false;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnKeyDown;
            base.OnDetaching();
        }
    }
}
