// Stands in for Prism.Mvvm.ErrorsContainer<T> of the Prism.Core package.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Mvvm
{
    /// <summary>
    /// Prism also has ClearErrors and an overall GetErrors, which this stub lacks.
    /// </summary>
    public class ErrorsContainer<T>
    {
        private readonly Action<string> _raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> _validationResults = new Dictionary<string, List<T>>();

        /// <summary>
        /// A null callback is accepted here, whereas Prism throws ArgumentNullException.
        /// </summary>
        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            _raiseErrorsChanged = raiseErrorsChanged;
        }

        public bool HasErrors => _validationResults.Count != 0;

        public IEnumerable<T> GetErrors(string propertyName)
        {
            return _validationResults.TryGetValue(propertyName ?? string.Empty, out var errors) ? errors : Enumerable.Empty<T>();
        }

        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            var key = propertyName ?? string.Empty;
            var errors = newValidationResults?.ToList() ?? new List<T>();
            var hadErrors = _validationResults.ContainsKey(key);

            if (errors.Count == 0)
            {
                if (!hadErrors)
                    return;
                _validationResults.Remove(key);
            }
            else
            {
                _validationResults[key] = errors;
            }

            _raiseErrorsChanged(propertyName);
        }
    }
}
