/*
 * Describes the chain step that shows the share contact view. SetParameter keeps the contact
 * wrapper it is given, and both GetParameter and GetParamForNextViewWhenCurrentIsSkipped return
 * it. The step asks to be skipped when that contact is firm-wide shared, so SetParameter must run
 * before ShouldSkip reads the stored contact.
 */
using System;
using QuabeVia.Components.GlobalSearch.ButtonCreation;

namespace QuabeVia.Components.Community.Contacts
{
    public class ShareContactChainable: IChainable
    {
        private ContactInfoWrapper _contact;
        #region IChainable implementation

        public string Description => "Loading Contact View...";

        public Type View => typeof(IShareContact);

        public Type ViewModel => typeof(IShareContactViewModel);

        public IChainable Next { get; set; }

        public IChainable Previous { get; set; }

        public bool SetParameter(object parameter)
        {
            _contact = (ContactInfoWrapper) parameter;
            return true;
        }

        public bool ShouldSkip()
        {
            return _contact.Contact.FirmShared ;
        }

        public bool ShouldSkipWhenGoingPrevious()
        {
            return false;
        }

        public object GetParamForNextViewWhenCurrentIsSkipped()
        {
            return _contact;
        }

        public object GetParameter()
        {
            return _contact;
        }
        #endregion
    }
}
