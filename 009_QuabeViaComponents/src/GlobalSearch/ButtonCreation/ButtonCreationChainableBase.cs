/*
 * Represents one step in a chain of button creation views. It stores the step's input parameter
 * and names the view and view model types to show. Subclasses decide whether the parameter is
 * valid, whether the step is skipped, and what parameter to pass on when it is skipped.
 */
using System;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public abstract class ButtonCreationChainableBase<T> : IChainable<T>
    {
        private object? _parameter;
        public abstract Type View { get; }

        public abstract Type ViewModel { get; }

        public T Parameter => (T)_parameter!;
        public IChainable? Next { get; set; }
        public IChainable? Previous { get; set; }

        /// <summary>
        /// The parameter is stored before validation, so it stays set even when the subclass check
        /// returns false.
        /// </summary>
        public bool SetParameter(object parameter)
        {
            _parameter = parameter;
            return ParameterSanityCheck();
        }

        protected abstract bool ParameterSanityCheck();

        public object GetParameter()
        {
            return _parameter!;
        }

        public abstract bool ShouldSkip();

        public abstract object GetParamForNextViewWhenCurrentIsSkipped();
    }
}
