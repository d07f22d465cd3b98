/*
 * Holds the search text and pushes each changed value into a subject throttled to 300 ms, so only
 * the last text after a pause reaches SearchControl.OnFilter. That call is posted to the control's
 * dispatcher because the throttle emits on a timer thread.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.Controls.SearchControl
{
    public class SearchSection : BindableBase
    {
        private readonly Subject<string> _observable;
        private string _text;

        public SearchSection(DrameNix.Common.Controls.SearchControl.SearchControl searchControl)
        {
            _observable = new Subject<string>();

            _observable.Throttle(TimeSpan.FromMilliseconds(300)).Subscribe(async currentText =>
           {
               searchControl.Dispatcher.BeginInvoke(new Action(() =>
               {
                   searchControl.OnFilter(currentText);
               }));
           });
        }

        public string Text
        {
            get => _text;
            set
            {
                // SetProperty reports true only on a real change, so setting the same text
                // triggers no filter.
                if (SetProperty(ref _text, value))
                {
                    _observable.OnNext(value);
                }
            }
        }

        public void ClearText() => Text = string.Empty;
    }
}
