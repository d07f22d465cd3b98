/*
 * Defines one step in a chain of views: each subclass names its view and view model types, decides
 * whether the step can be skipped, and checks the untyped parameter it is given.
 */
using System;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public abstract class ButtonCreationChainableBase<T> : IChainable<T>
    {
        private object _parameter;

        public abstract Type View { get; }
        public abstract Type ViewModel { get; }

        protected abstract bool ParameterSanityCheck();

        public abstract bool ShouldSkip();
        public abstract bool ShouldSkipWhenGoingPrevious();
        public abstract object GetParamForNextViewWhenCurrentIsSkipped();

        public T Parameter => (T)_parameter;

        public IChainable Next { get; set; }
        public IChainable Previous { get; set; }

        /// <summary>
        /// The parameter is stored even when the check fails, so GetParameter still returns it.
        /// </summary>
        public bool SetParameter(object parameter)
        {
            _parameter = parameter;
            return ParameterSanityCheck();
        }

        public object GetParameter()
        {
            return _parameter;
        }
    }
}
