/*
 * Holds the text typed into a ChippedSearchControl and passes the latest value, after 300 ms
 * without changes, to the control's OnFilter on its dispatcher.
 */
using Prism.Mvvm;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DrameNix.Common.Controls.ChippedSearchControl;

public class ChippedSearchSection : BindableBase, IChippedSearchSection
{
    private readonly ChippedSearchControl _searchControl;
    private string _text = string.Empty;
    private Subject<string> _observable;

    public ChippedSearchSection(ChippedSearchControl searchControl)
    {
        _searchControl = searchControl;
        _observable = new Subject<string>();
        // Throttle emits on a timer thread, so the filter call is marshalled back with
        // BeginInvoke.
        _observable
            .Throttle(dueTime: TimeSpan.FromMilliseconds(value: 300))
            .Subscribe(
                onNext: async currentText =>
                {
                    _searchControl.Dispatcher.BeginInvoke(method: new Action(() => _searchControl.OnFilter(
                        currentText: currentText)));
                });
    }

    public string Text
    {
        get => _text;
        set
        {
            // Only real changes are pushed, so setting the same text twice filters once.
            if (SetProperty(storage: ref _text, value: value))
            {
                _observable.OnNext(value: value);
            }
        }
    }

    public void ClearText()
    {
        Text = string.Empty;
    }
}
