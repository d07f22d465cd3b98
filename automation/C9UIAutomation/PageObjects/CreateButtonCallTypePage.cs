/*
 * Selects and reads the call type in the create-button flow. Each call type is a list item with a
 * name text and a radio button. SelectCallType maps the enum value to that text, selects the
 * item's radio button, then polls until the selected item reads back as the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonCallTypePage : CreateButtonCallTypePageBase, ICreateButtonCallTypePage
    {
        public CreateButtonCallTypePage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public ICreateButtonCallTypePage SelectCallType(CallType callType)
        {
            // Only Shoutdown and Ringdown have a text mapping; any other value throws before the
            // list is touched.
            switch (callType)
            {
                case CallType.Shoutdown:
                    SelectCallType("Shoutdown");
                    break;
                case CallType.Ringdown:
                    SelectCallType("Ringdown");
                    break;
                default:
                    throw new Exception($"Call type {callType} not supported");
            }

            // Polls every 100 ms for up to 1 second until the selected item reads back as the
            // requested type, and throws if it does not.
            if (!Utils.IsTrueBeforeTimeOut(() => GetSelectedCallTYpe() == callType, 1000, 100))
            {
                throw new Exception($"There was an issue selecting the call type {callType}");
            }

            return this;
        }

        public List<CallType> GetCallTypes()
        {
            return GetCallTypeList().GetItems().Select(item => GetCallTypeNameText(item).Text.ToCallType()).ToList();
        }

        public CallType GetSelectedCallTYpe()
        {
            // Takes the first item whose radio button is selected; First throws if none is
            // selected.
            return GetCallTypeNameText(GetCallTypeList().GetItems().First(item => GetCallTypeRadioButton(item).IsSelected)).Text.ToCallType();
        }

        private void SelectCallType(string callTypeText)
        {
            // Matches on the exact name text of each item; when no item matches, the method
            // throws.
            var callTypeItem = GetCallTypeList().GetItems().FirstOrDefault(item => GetCallTypeNameText(item).Text == callTypeText);

            if (callTypeItem == null)
            {
                throw new Exception("Could not find the call type " + callTypeText);
            }

            // The item is scrolled into view before its radio button is selected.
            callTypeItem.ScrollIntoView();

            GetCallTypeRadioButton(callTypeItem).Select();
        }
    }
}
