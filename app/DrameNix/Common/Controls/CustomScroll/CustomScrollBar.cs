/*
 * A vertical scroll control that drives a ScrollViewer, found either as TargetControl itself or as
 * the first ScrollViewer in TargetControl's visual tree. Its page commands, the mouse wheel, and
 * drag-over on its template parts move that viewer's offset by SmallChange. Scroll changes feed
 * back into CurrentPageNumber. Setting TargetControl detaches the handlers from the previous
 * viewer before attaching them to the new one.
 */
using JetBrains.Annotations;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrameNix.Common.Controls.CustomScroll;

public class CustomScrollBar : Control, INotifyPropertyChanged
{
    public static readonly DependencyProperty TargetControlProperty;
    public static readonly DependencyProperty SmallChangeProperty;

    private int _currentPageNumber;
    private ScrollViewer _scrollViewer;

    static CustomScrollBar()
    {
        TargetControlProperty = DependencyProperty.Register(name: "TargetControl",
            propertyType: typeof(FrameworkElement),
            ownerType: typeof(CustomScrollBar),
            typeMetadata: new PropertyMetadata(defaultValue: null,
                propertyChangedCallback: OnTargetControlChanged));

        // Serves both as the scroll step for the commands and as the page size for
        // CurrentPageNumber; the -1.0 default applies until a value is set.
        SmallChangeProperty = DependencyProperty.Register(name: "SmallChange",
            propertyType: typeof(double),
            ownerType: typeof(CustomScrollBar),
            typeMetadata: new PropertyMetadata(defaultValue: -1.0));
    }

    public CustomScrollBar()
    {
        // PageUp subtracts SmallChange from the current offset and PageDown adds it; with no
        // viewer attached, both do nothing.
        PageUpCommand =
            new DelegateCommand(executeMethod: () => _scrollViewer?.ScrollToVerticalOffset(offset: _scrollViewer
                .VerticalOffset - SmallChange));

        PageDownCommand =
            new DelegateCommand(executeMethod: () => _scrollViewer?.ScrollToVerticalOffset(offset: _scrollViewer
                .VerticalOffset + SmallChange));
    }

    public double SmallChange
    {
        get => (double)GetValue(dp: SmallChangeProperty);
        set => SetValue(dp: SmallChangeProperty, value: value);
    }

    public int CurrentPageNumber
    {
        get => _currentPageNumber;
        set
        {
            if (value == _currentPageNumber)
                return;
            _currentPageNumber = value;
            RaisePropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public ICommand PageUpCommand { get; }
    public ICommand PageDownCommand { get; }

    public FrameworkElement TargetControl
    {
        get => (FrameworkElement)GetValue(dp: TargetControlProperty);
        set => SetValue(dp: TargetControlProperty, value: value);
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(sender: this, e: new PropertyChangedEventArgs(propertyName: propertyName));
    }

    /// <summary>
    /// Drag-over on PART_PageUp or PART_PageDown scrolls, so the target scrolls while something is
    /// dragged over those parts. The template must contain both parts, since the handlers are
    /// attached without a null check.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        var pageUp = Template.FindName(name: "PART_PageUp", templatedParent: this) as FrameworkElement;
        var pageDown = Template.FindName(name: "PART_PageDown", templatedParent: this) as FrameworkElement;

        pageUp.PreviewDragOver += (sender, args) => PageUpCommand.Execute(parameter: null);
        pageDown.PreviewDragOver += (sender, args) => PageDownCommand.Execute(parameter: null);
    }

    /// <summary>
    /// Depth-first search that tests each child before descending into it and returns the first
    /// match of type T. It returns null when depObj is null or nothing matches, and finds nothing
    /// until the target's visual tree exists.
    /// </summary>
    private T GetChildOfType<T>(DependencyObject depObj)
        where T : DependencyObject
    {
        if (depObj == null)
            return null;

        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(reference: depObj); i++)
        {
            var child = VisualTreeHelper.GetChild(reference: depObj, childIndex: i);

            if (child is T result ||
                (result = GetChildOfType<T>(depObj: child)) != null)
                return result;
        }

        return null;
    }

    private static void OnTargetControlChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        (obj as CustomScrollBar)?.UpdateTarget(newTarget: e.NewValue as FrameworkElement);
    }

    /// <summary>
    /// Page numbers start at 1: with SmallChange 100, offset 0 gives page 1, and offset 250 gives
    /// floor(2.5) + 1 = 3.
    /// </summary>
    private void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        CurrentPageNumber = (int)Math.Floor(d: e.VerticalOffset / SmallChange) + 1;
    }

    /// <summary>
    /// Detaches from the previous viewer first so an old target stops driving this bar. A target
    /// that neither is nor contains a ScrollViewer leaves no viewer attached.
    /// </summary>
    private void UpdateTarget(FrameworkElement newTarget)
    {
        if (_scrollViewer != null)
        {
            _scrollViewer.ScrollChanged -= ScrollViewerOnScrollChanged;
            _scrollViewer.PreviewMouseWheel -= ScrollViewerOnPreviewMouseWheel;
            _scrollViewer = null;
        }

        if (newTarget is ScrollViewer scrollViewer)
        {
            _scrollViewer = scrollViewer;
        }
        else
        {
            _scrollViewer = GetChildOfType<ScrollViewer>(depObj: newTarget);
        }

        if (_scrollViewer != null)
        {
            _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
            _scrollViewer.PreviewMouseWheel += ScrollViewerOnPreviewMouseWheel;
        }
    }

    /// <summary>
    /// Replaces the viewer's own wheel scrolling. A positive delta scrolls up one SmallChange, any
    /// other delta, including zero, scrolls down, and Handled stops the default scroll.
    /// </summary>
    private void ScrollViewerOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Delta > 0)
        {
            PageUpCommand.Execute(parameter: null);
        }
        else
        {
            PageDownCommand.Execute(parameter: null);
        }

        e.Handled = true;
    }
}
