/*
 * Top-level page object for a virtual CloudHub device window. Each method finds an element through
 * getters of VirtualCloudHubPageBase, wraps it in a new page object, and then reads or presses it.
 * Display calls go through a VirtualCloudHubDisplayPage built for the Page or Favorites display.
 * Function, device, hold and hang-up buttons are wrapped as LED button pages, while dial-pad and
 * volume keys are wrapped as plain button pages. Dial turns a string into key presses through a
 * static character map. Apart from that map, the class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using C9UIAutomation.Elements;
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// the main virtual CloudHub device page.
    /// </summary>
    public class VirtualCloudHubPage : VirtualCloudHubPageBase, IVirtualCloudHubPage
    {
        /// <summary>
        /// Maps the twelve dial-pad characters: digits, '*' and '#'. Any other character, such as a
        /// space, '-' or '+', makes Dial throw.
        /// </summary>
        private static Dictionary<char, VirtualCloudHubDialPadKey> numberPadCharToKey =
               new Dictionary<char, VirtualCloudHubDialPadKey>()
               {
                    {'1', VirtualCloudHubDialPadKey.One},
                    {'2', VirtualCloudHubDialPadKey.Two},
                    {'3', VirtualCloudHubDialPadKey.Three},
                    {'4', VirtualCloudHubDialPadKey.Four},
                    {'5', VirtualCloudHubDialPadKey.Five},
                    {'6', VirtualCloudHubDialPadKey.Six},
                    {'7', VirtualCloudHubDialPadKey.Seven},
                    {'8', VirtualCloudHubDialPadKey.Eight},
                    {'9', VirtualCloudHubDialPadKey.Nine},
                    {'*', VirtualCloudHubDialPadKey.Star},
                    {'0', VirtualCloudHubDialPadKey.Zero},
                    {'#', VirtualCloudHubDialPadKey.Pound},
               };

        public VirtualCloudHubPage(IWindowElement windowElement)
        : base(windowElement) { }

        public VirtualCloudHubPage(Process process)
            : base(process) { }

        /// <summary>
        /// Builds a new display page on every call from the base display element. The display value
        /// is passed on so the page knows which display it represents.
        /// </summary>
        public IVirtualCloudHubDisplayPage GetDisplayPage(VirtualCloudHubDisplay display)
        {
            return new VirtualCloudHubDisplayPage(
                         WindowElement,
                         GetDisplayPageBase(display).Element,
                         display);
        }

        public IVirtualCloudHubDisplayPage GetPageDisplayPage()
        {
            return GetDisplayPage(VirtualCloudHubDisplay.Page);
        }

        public IVirtualCloudHubDisplayPage GetFavoritesDisplayPage()
        {
            return GetDisplayPage(VirtualCloudHubDisplay.Favorites);
        }

        public IVirtualCloudHubDisplayButtonPage GetDisplayButtonPage(
            VirtualCloudHubDisplay display,
            VirtualCloudHubButtonStack buttonStack,
            int buttonIndex)
        {
            // Returns the button's page for reading. PressDisplayButton goes through the display
            // page's separate GetButtonPage method instead.
            return GetDisplayPage(display).GetDisplayButtonPage(buttonStack, buttonIndex);
        }

        public void PressDisplayButton(
            VirtualCloudHubDisplay display,
            VirtualCloudHubButtonStack buttonStack,
            int buttonIndex)
        {
            GetDisplayPage(display).GetButtonPage(buttonStack, buttonIndex).Press();
        }

        public void PressNavigationButton(
            VirtualCloudHubDisplay display,
            VirtualCloudHubNavigationButton navigationButton)
        {
            GetDisplayPage(display).PressNavigationButton(navigationButton);
        }

        public string GetNavigationButtonDescription(
            VirtualCloudHubDisplay display,
            VirtualCloudHubNavigationButton navigationButton)
        {
            return GetDisplayPage(display).GetNavigationButtonDescription(navigationButton);
        }

        public IVirtualCloudHubButtonPage GetNavigationButtonPage(
            VirtualCloudHubDisplay display,
            VirtualCloudHubNavigationButton navigationButton)
        {
            return GetDisplayPage(display).GetNavigationButtonPage(navigationButton);
        }

        public void PressFunctionButton(int functionButtonIndex)
        {
            GetFunctionButtonPage(functionButtonIndex).Press();
        }

        /// <summary>
        /// The index goes straight to GetFunctionButton; its range is checked there, not here.
        /// </summary>
        public IVirtualCloudHubLedButtonPage GetFunctionButtonPage(int functionButtonIndex)
        {
            return new VirtualCloudHubLedButtonPage(
                WindowElement,
                GetFunctionButton(functionButtonIndex));
        }

        public void PressDeviceButton(DeviceType device)
        {
            GetDeviceButtonPage(device).Press();
        }

        /// <summary>
        /// Shortcuts that press one device button each through PressDeviceButton.
        /// </summary>
        public void PressLeftHandSet()
        {
            PressDeviceButton(DeviceType.LeftHandset);
        }

        public void PressMicrophone()
        {
            PressDeviceButton(DeviceType.Microphone);
        }

        public void PressRightHandset()
        {
            PressDeviceButton(DeviceType.RightHandset);
        }

        public IVirtualCloudHubLedButtonPage GetDeviceButtonPage(DeviceType device)
        {
            return new VirtualCloudHubLedButtonPage(
                WindowElement,
                GetDeviceButton(device));
        }

        public bool IsHandsetOn()
        {
            // bool.Parse accepts "True" or "False" in any letter case with surrounding whitespace.
            // Any other status text, including empty text, throws FormatException.
            return bool.Parse(GetHandsetStatusElement().ItemStatus);
        }

        public void PressHoldButton()
        {
            GetHoldButtonPage().Press();
        }

        public IVirtualCloudHubLedButtonPage GetHoldButtonPage()
        {
            return new VirtualCloudHubLedButtonPage(
                WindowElement,
                GetHoldButton());
        }

        public void PressHangUpButton()
        {
            // GetReleaseButtonPage wraps the element from GetHangUpButton, so release and hang-up
            // refer to the same button.
            GetReleaseButtonPage().Press();
        }

        public IVirtualCloudHubLedButtonPage GetReleaseButtonPage()
        {
            return new VirtualCloudHubLedButtonPage(
                WindowElement,
                GetHangUpButton());
        }

        /// <summary>
        /// Dial a string on the virtual device
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when the virtual CloudHub page could not
        ///                                                 be found on screen. </exception>
        /// <exception cref="Exception">                    Thrown when the char is not included in the
        ///                                                 dial pad. </exception>
        ///
        /// <param name="sequence"> The dial string.</param>
        public void Dial(string sequence)
        {
            // Characters are checked one at a time, so "12a" presses One and Two before it throws
            // on 'a'. "12#" presses One, Two and Pound in order. An empty string presses nothing.
            foreach (var c in sequence)
            {
                if (!numberPadCharToKey.ContainsKey(c))
                    throw new Exception(string.Format(
                        "the dial pad does not include the character {0}", c));
                PressDialPadButton(numberPadCharToKey[c]);
            }
        }

        public void PressDialPadButton(VirtualCloudHubDialPadKey dialPadKey)
        {
            // Dial-pad and volume keys use the plain button wrapper, not the LED one, so these
            // keys have no LED page.
            var dialKeyButtonPage = new VirtualCloudHubButtonPage(
                               WindowElement,
                               GetDialPadButton(dialPadKey));
            dialKeyButtonPage.Press();
        }

        public void PressVolumeSettingButton()
        {
            var volumeButtonPage = new VirtualCloudHubButtonPage(WindowElement, GetVolumeSettingButton());
            volumeButtonPage.Press();
        }

        public void PressVolumeUpButton()
        {
            VirtualCloudHubButtonPage volumeButtonPage =
                new VirtualCloudHubButtonPage(WindowElement, GetVolumeUpButton());
            volumeButtonPage.Press();
        }

        public void PressVolumeDownButton()
        {
            VirtualCloudHubButtonPage volumeButtonPage =
                new VirtualCloudHubButtonPage(WindowElement, GetVolumeDownButton());
            volumeButtonPage.Press();
        }

        public void Close()
        {
            // The close button is invoked directly, without a page wrapper.
            var closeButton = GetCloseButton();
            closeButton.Invoke();
        }

    }
}
