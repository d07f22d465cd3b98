/*
 * Describes a single chain step that shows the add-or-edit contact view with its view model. It
 * accepts any parameter without storing it, never asks to be skipped in either direction and hands
 * null onward. The view model must therefore get its data some other way.
 */
using System;
using QuabeVia.Components.GlobalSearch.ButtonCreation;


namespace QuabeVia.Components.Community.Contacts
{
    public class CreateContactChainable : IChainable
    {
        #region IChainable implementation
        public string Description => "Loading Contact View...";

        public Type View => typeof(IAddOrEditContact);

        public Type ViewModel => typeof(IAddOrEditContactViewModel);

        public IChainable Next { get; set; }

        public IChainable Previous { get; set; }

        public bool SetParameter(object parameter)
        {
            return true;
        }

        public bool ShouldSkip()
        {
            return false;
        }

        public bool ShouldSkipWhenGoingPrevious()
        {
            return false;
        }

        public object GetParamForNextViewWhenCurrentIsSkipped()
        {
            return null;
        }

        public object GetParameter()
        {
            return null;
        }
        #endregion
    }
}
