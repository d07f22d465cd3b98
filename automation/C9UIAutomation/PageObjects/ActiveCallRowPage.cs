/*
 * Reads one active-call row's type, name, number and audio device through the base class's element
 * lookups, each resolved inside the row element, and adds that call to a conference.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;

namespace C9UIAutomation.PageObjects
{
    public class ActiveCallRowPage : ActiveCallRowPageBase, IActiveCallRowPage
    {
        public ActiveCallRowPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public ActiveCallType GetCallType()
        {
            return GetActiveCallType();
        }

        public string GetName()
        {
            return GetActiveCallNameText().Text;
        }

        public string GetNumber()
        {
            return GetActiveCallNumberText().Text;
        }

        public DeviceType GetDevice()
        {
            // Maps the row's device code: MIC to microphone, LHS and RHS to left and right
            // handset; any other text throws.
            switch (GetActiveCallDeviceText().Text)
            {
                case "MIC":
                    return DeviceType.Microphone;
                case "LHS":
                    return DeviceType.LeftHandset;
                case "RHS":
                    return DeviceType.RightHandset;
                default:
                    throw new Exception("Audio device text is incorrect");
            }
        }

        /// <summary>
        /// Returns the same row so calls can be chained.
        /// </summary>
        public IActiveCallRowPage AddToConference()
        {
            GetActiveCallAddButton().Invoke();
            return this;
        }
    }
}
