/*
 * Maps each kind of call well item to the data template set for it in XAML. It tests item types
 * one after another, returns the first match, and returns null when nothing matches. Because these
 * are type checks in a fixed order, an item whose class derives from a type tested earlier
 * receives that earlier template, so the order matters when item classes are added.
 */
using System.Windows;
using System.Windows.Controls;
using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Components.CallWell
{
    public class CallWellTemplateSelector : DataTemplateSelector
    {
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

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CompositeCallWellItem)
            {
                return CompositeTemplate;
            }

            if (item is IntercomCallWellItem intercomModel)
            {
                // Intercom items are split by what their connection wraps. A dynamic group
                // intercom view model gets its own template, and any other underlying object gets
                // the plain intercom one.
                if (intercomModel.Item.Underlying is DynamicGroupIntercomViewModel)
                {
                    return DynamicGroupIntercomTemplate;
                }

                return IntercomTemplate;
            }

            if (item is IntercomRequestCallWellItem)
            {
                return IntercomRequestTemplate;
            }

            if (item is RingDownCallWellItem)
            {
                return RingdownTemplate;
            }

            if (item is PbxCallWellItem)
            {
                return PbxTemplate;
            }

            if (item is PbxTransferConferenceLeg1CallWellItem)
            {
                return PbxTransferConferenceLeg1Template;
            }

            if (item is PbxTransferConferenceCallWellItem)
            {
                return PbxTransferConferenceTemplate;
            }

            // The unsupervised conference check comes before the general cloud dial tone check. If
            // the unsupervised class derives from CloudDialToneCallWellItem, swapping the two
            // would show it with CdtTemplate.
            if (item is CloudDialToneUnsupervisedConferenceCallWellItem)
            {
                return CdtUnsupervisedTemplate;
            }

            if (item is CloudDialToneCallWellItem)
            {
                return CdtTemplate;
            }

            if (item is CdtTransferConferenceLeg1CallWellItem)
            {
                return CdtConferenceTransferHoldLeg1Template;
            }


            if (item is CdtTransferConferenceCallWellItem)
            {
                return CdtTransferConferenceTemplate;
            }

            if (item is CdtRequestCallWellItem)
            {
                return CdtRequestLATemplate;
            }

            if (item is StaticWellItem)
            {
                return StaticTemplate;
            }


            // Null is returned for any unrecognised item, including a null item.
            return null;
        }
    }
}
