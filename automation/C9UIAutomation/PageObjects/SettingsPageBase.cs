/*
 * Finds the navigation controls shared by Trader settings pages by their UI automation ids. Each
 * getter builds a typed element with WaitCreateElement from a fixed id. One getter returns the
 * button board panel as a plain element. The TryLocate methods build the same ids through
 * TryCreateElement with an absolute reference, throw the element away and return only whether it
 * was found. Callers can therefore branch on whether a button is present instead of receiving an
 * element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
	/// <summary>
	///     Base class for <see cref="SettingsPageBase"/> pages
	/// </summary>
	public class SettingsPageBase : PageBase
    {
		/// <summary>
		/// Protected, so only derived pages build it; PageBase receives only the window, while the
		/// page's own element comes from the caller.
		/// </summary>
		protected SettingsPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }


        /// <summary>
        /// Each getter returns a toggle button found by its id through WaitCreateElement; the id
        /// text, spaces included, is the only thing tying a method to its button.
        /// </summary>
        internal IToggleButtonElement GetApplicationSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Application"));
        }


        internal IToggleButtonElement GetAudioDevicesSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Audio Devices"));
        }
        
        internal IToggleButtonElement GetBroadCastGroupsSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Broadcast Groups"));
        }

        internal IToggleButtonElement GetButtonBoardSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Button Board"));
        }

        /// <summary>
        /// Unlike the getters around it, this returns the button board panel itself as a plain
        /// element, not its navigation toggle button.
        /// </summary>
        internal IElement GetButtonBoardSettingsPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonBoardSettingsPanel"));
        }

        internal IToggleButtonElement GetClickToCallSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Click to Call"));
        }

        internal IToggleButtonElement GetCloudDialToneSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Cloud Dial Tone"));
        }

        internal IToggleButtonElement GetCloudHubSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_CloudHub"));
        }
        
        /// <summary>
        /// The id here is SettingsButton_Neighbors, the same one TryLocateNeighborsSettingsButton
        /// checks, so the two must change together.
        /// </summary>
        internal IToggleButtonElement GetDynamicNeighborsSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Neighbors"));
        }
        
        internal IToggleButtonElement GetFunctionButtonsSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Function Buttons"));
        }
        
        internal IToggleButtonElement GetNotificationsSettingsButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Notifications"));
        }

        internal IToggleButtonElement GetLogOutButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SettingsButton_Log Out"));
        }

        /// <summary>
        /// Uses the same id as GetAudioDevicesSettingsButton but adds ReferenceType.Absolute and
        /// discards the found element, so only presence is reported; each TryLocate method below
        /// follows this pattern and must keep its id in step with its getter.
        /// </summary>
        internal bool TryLocateAudioDevicesSettingsButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Audio Devices", ReferenceType.Absolute), out _);
        }

        internal bool TryLocateFunctionButtonSettingsButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Function Buttons", ReferenceType.Absolute), out _);
        }

        internal bool TryLocateCloudDialToneSettingsButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Cloud Dial Tone", ReferenceType.Absolute), out _);
        }

        internal bool TryLocateNotificationsSettingsButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Notifications", ReferenceType.Absolute), out _);
        }

        internal bool TryLocateNeighborsSettingsButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Neighbors", ReferenceType.Absolute), out _);
        }

        internal bool TryLocateButtonBoardSettingsButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Button Board", ReferenceType.Absolute), out _);
        }
        
        /// <summary>
        /// Pairs with GetLogOutButton, which returns a toggle button, while this check asks only
        /// for a plain element.
        /// </summary>
        internal bool TryLocateLogOutButton()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("SettingsButton_Log Out", ReferenceType.Absolute), out _);
        }
    }
}
