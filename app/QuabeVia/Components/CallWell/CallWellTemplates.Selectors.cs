/*
 * Maps each kind of call well item, speed dial or contact, active call and dial pad item to a WPF
 * DataTemplate for display. Each of the four DataTemplateSelector subclasses has template
 * properties that are assigned from outside, and overrides SelectTemplate to test the item's
 * runtime type against them. The type tests run top to bottom and the first match wins, so the
 * order of cases decides the template for any type that matches more than one case. An item that
 * matches no case gets null.
 */
#region Namespaces

using System.Windows;
using System.Windows.Controls;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.CallWell;
using C9CallTypes.Pbx.CallWell;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.RingDown.CallWell;
using C9CloudHub.Elements.CallWells;
using DrameNix.Common.Community;
using DrameNix.Common.DialPadState.CallConnections;

#endregion


namespace QuabeVia.Components.CallWell
{
    /// <summary>
    /// Select a template for presenting a call well item
    /// </summary>
    public class CallWellTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// SelectTemplate returns whatever each property holds, so a matched item whose template
        /// property was never assigned also receives null.
        /// </summary>
        public DataTemplate CompositeTemplate { get; set; }

        public DataTemplate RingdownTemplate { get; set; }

        public DataTemplate IntercomTemplate { get; set; }

        public DataTemplate DynamicGroupIntercomTemplate { get; set; }

        public DataTemplate IntercomRequestTemplate { get; set; }

        public DataTemplate CdtRequestLATemplate { get; set; }

        public DataTemplate PbxTemplate { get; set; }

        public DataTemplate PbxTransferConferenceTemplate { get; set; }

        public DataTemplate PbxTransferConferenceLeg1Template { get; set; }

        public DataTemplate CdtUnsupervisedTemplate { get; set; }

        public DataTemplate CdtTemplate { get; set; }

        public DataTemplate CdtConferenceTransferHoldLeg1Template { get; set; }

        public DataTemplate CdtTransferConferenceTemplate { get; set; }

        public DataTemplate StaticTemplate { get; set; }

        #region Overrides

        /// <summary>
        /// C# switch type patterns are tested in the order written. A class deriving from an
        /// earlier case's type would therefore receive that earlier template, so keep more specific
        /// types above their base types when adding cases.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case CompositeCallWellItem _:
                    return CompositeTemplate;

                case IntercomCallWellItem intercomCallWellItem:
                    // Intercom items are split further by their wrapped view model: a dynamic
                    // group intercom gets its own template and every other intercom gets the
                    // standard one. Item must be non-null here because its Underlying is read
                    // directly.
                    if (intercomCallWellItem.Item.Underlying is DynamicGroupIntercomViewModel)
                    {
                        return DynamicGroupIntercomTemplate;
                    }
                    else
                    {
                        return IntercomTemplate;
                    }

                case IntercomRequestCallWellItem _:
                    return IntercomRequestTemplate;

                case RingDownCallWellItem _:
                    return RingdownTemplate;

                case PbxCallWellItem _:
                    return PbxTemplate;

                case PbxTransferConferenceLeg1CallWellItem _:
                    return PbxTransferConferenceLeg1Template;

                case PbxTransferConferenceCallWellItem _:
                    return PbxTransferConferenceTemplate;

                // The unsupervised conference item is tested before the general cloud dial tone
                // item; moving it lower would change its template if it derives from that type.
                case CloudDialToneUnsupervisedConferenceCallWellItem _:
                    return CdtUnsupervisedTemplate;

                case CloudDialToneCallWellItem _:
                    return CdtTemplate;

                case CdtTransferConferenceLeg1CallWellItem _:
                    return CdtConferenceTransferHoldLeg1Template;

                case CdtTransferConferenceCallWellItem _:
                    return CdtTransferConferenceTemplate;

                case CdtRequestCallWellItem _:
                    return CdtRequestLATemplate;

                case StaticWellItem _:
                    return StaticTemplate;
            }

            // A null item also ends here, because a type pattern never matches null.
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Select a template for presenting a speed dial or contact
    /// </summary>
    public class ContactTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PbxSpeedDialTemplate { get; set; }

        public DataTemplate CdtSpeedDialTemplate { get; set; }

        public DataTemplate ContactTemplate { get; set; }

        #region Overrides

        /// <summary>
        /// The speed dial interfaces are tested before ContactInfo, so an object that is both a
        /// speed dial view model and a ContactInfo gets the speed dial template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case IPbxSpeedDialViewModel _:
                    return PbxSpeedDialTemplate;

                case ICdtSpeedDialViewModel _:
                    return CdtSpeedDialTemplate;

                case ContactInfo _:
                    return ContactTemplate;
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Select a template for presenting CDT and PBX calls
    /// </summary>
    public class ActiveCallTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PbxActiveCallTemplate { get; set; }

        public DataTemplate CdtActiveCallTemplate { get; set; }

        #region Overrides

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only IConnection items are handled, and the template depends on the connection's
            // Underlying model rather than on the connection itself. A model implementing both
            // interfaces gets the CDT template because that case comes first; anything else,
            // including a null Underlying, yields null.
            if (item is IConnection connection)
            {
                switch (connection.Underlying)
                {
                    case ICdtExtensionAppearanceModel _:
                        return CdtActiveCallTemplate;

                    case ICallModel _:
                        return PbxActiveCallTemplate;
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Picks the dial tone dial pad template or the dynamic group intercom template according to
    /// the item's interface, and returns null for any other item.
    /// </summary>
    public class CallWellDialPadItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DialToneDialPadTemplate { get; set; }

        public DataTemplate DynamicGroupIntercomTemplate { get; set; }

        #region Overrides

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                // Dial tone dial pad.
                case DrameNix.Common.CallWell.ICallWellDialToneDialPadItem _:
                    return DialToneDialPadTemplate;

                // Dynamic intercom group dial pad.
                case C9CallTypes.Intercom.Wpf.CallWellDialPad.ICallWellDynamicGroupIntercomDialPadItem _:
                    return DynamicGroupIntercomTemplate;
            }

            return null;
        }

        #endregion
    }
}
