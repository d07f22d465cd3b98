// Stands in for PropertyChangeListener<T>, which no part holds: it listens to the PropertyChanged
// event of one source and calls the handlers subscribed to the name of the changed property,
// passing the source.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DrameNix.Common.Components.Core
{
    public class PropertyChangeListener<T> where T : INotifyPropertyChanged
    {
        private readonly T _source;
        private readonly Dictionary<string, List<Action<T>>> _handlers = new Dictionary<string, List<Action<T>>>();

        public PropertyChangeListener(T source)
        {
            _source = source;
            _source.PropertyChanged += OnPropertyChanged;
        }

        public void Subscribe(string propertyName, Action<T> handler)
        {
            if (!_handlers.TryGetValue(propertyName, out var handlers))
            {
                handlers = new List<Action<T>>();
                _handlers[propertyName] = handlers;
            }

            handlers.Add(handler);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != null && _handlers.TryGetValue(e.PropertyName, out var handlers))
            {
                foreach (var handler in handlers.ToArray())
                {
                    handler(_source);
                }
            }
        }
    }
}
