/*
 * Finds the side panel's buttons and the views they open within a window, for UI tests. Each
 * member builds a locator by automation ID or class name and passes it to one of three PageBase
 * lookups: WaitCreateElement returns the element, while TryCreateElement and TryWaitCreateElement
 * return a bool and give the element through an out parameter. The button getters use relative
 * locators, and the view lookups use absolute ones. Apart from setting Element in the constructor,
 * the class keeps no state of its own, so its members can be called in any order.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	/// <summary>
	/// Side panel buttons, plus probes for the views they open. Get methods wait for their element.
	/// TryLocate methods use TryCreateElement, which does not wait, so they report what is showing
	/// at that moment.
	/// </summary>
	public class SidePanelPageBase : PageBase
	{
		/// <summary>
		/// The window goes to PageBase, and the element is assigned to Element once the base
		/// constructor has run.
		/// </summary>
		public SidePanelPageBase(IWindowElement windowElement, IElement element)
			: base(windowElement)
		{
			Element = element;
		}
		internal IToggleButtonElement GetPaginationToggleButton()
		{
			// TryLocatePaginationButton probes the same ChangePageBtn ID, so renaming it means
			// changing both places.
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ChangePageBtn", ReferenceType.Relative, null));
		}
		/// <summary>
		/// Counts the pagination view as present only when both its root and the item list inside
		/// that root can be found.
		/// </summary>
		internal bool TryLocatePaginationPageElements()
		{
			// The method returns false at the first lookup that fails, so the list is only looked
			// up after its root is found.
			if (!TryCreateElement(PaginationPageBase.Locator, out IElement element))
			{
				return false;
			}
			// The list is looked up relative to the root found just above, not to this panel's
			// element.
			if (!TryCreateElement(Locate.ByAutomationId("PaginationItemsControl", ReferenceType.Relative, element), out IElement _))
			{
				return false;
			}
			// The list element is discarded because only its presence counts.
			return true;
		}
		internal IToggleButtonElement GetSearchToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SearchBtn", ReferenceType.Relative, null));
		}
		internal bool TryLocateGlobalSearchPageElement()
		{
			// This probe looks for the SearchArea view, not for the SearchBtn button that opens
			// it.
			return TryCreateElement(Locate.ByAutomationId("SearchArea", ReferenceType.Absolute, null), out IElement _);
		}
		internal IToggleButtonElement GetHistoryToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("HistoryBtn", ReferenceType.Relative, null));
		}
		internal IElement GetHistoryPageElement()
		{
			// GetHistoryPageElement and TryLocateHistoryPageElement use the same Callhistory ID.
			// This one waits for the element, and the probe below does not.
			return WaitCreateElement<IElement>(Locate.ByAutomationId("Callhistory", ReferenceType.Absolute, null));
		}
		internal bool TryLocateHistoryPageElement()
		{
			return TryCreateElement(Locate.ByAutomationId("Callhistory", ReferenceType.Absolute, null), out IElement _);
		}
		internal IToggleButtonElement GetCommunityToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("DialPadCommunityBtn", ReferenceType.Relative, null));
		}
		/// <summary>
		/// Unlike the TryLocate probes, this one and the other TryGet methods use
		/// TryWaitCreateElement.
		/// </summary>
		internal bool TryGetCommunityToggleButton(out IToggleButtonElement element)
		{
			return TryWaitCreateElement(Locate.ByAutomationId("DialPadCommunityBtn", ReferenceType.Relative, null), out element);
		}
		internal IElement GetCommunityPageContainer()
		{
			// The community view can be found in two ways: as a container by the class name
			// Community, or as a page by the automation ID CommunityPage. Each way has both a
			// waiting getter and a TryGet form.
			return WaitCreateElement<IElement>(Locate.ByClassName("Community", ReferenceType.Absolute, null));
		}
		internal bool TryGetCommunityPageContainer(out IElement element)
		{
			return TryWaitCreateElement(Locate.ByClassName("Community", ReferenceType.Absolute, null), out element);
		}
		internal IElement GetCommunityPageElement()
		{
			return WaitCreateElement<IElement>(Locate.ByAutomationId("CommunityPage", ReferenceType.Absolute, null));
		}
		internal bool TryLocateCommunityPageElement()
		{
			return TryCreateElement(Locate.ByAutomationId("CommunityPage", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryGetCommunityPageElement(out IElement element)
		{
			return TryWaitCreateElement(Locate.ByAutomationId("CommunityPage", ReferenceType.Absolute, null), out element);
		}
		internal IToggleButtonElement GetSettingsToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("DialPadSettingsBtn", ReferenceType.Relative, null));
		}
		internal IElement GetSettingsPageContainer()
		{
			// The settings view, like the community view, has a container found by class name and
			// a page found by ID. It has a non-waiting probe but no TryGet form.
			return WaitCreateElement<IElement>(Locate.ByClassName("SettingsView", ReferenceType.Absolute, null));
		}
		internal IElement GetSettingsPageElement()
		{
			return WaitCreateElement<IElement>(Locate.ByAutomationId("SettingsPage", ReferenceType.Absolute, null));
		}
		internal bool TryLocateSettingsPageElement()
		{
			return TryCreateElement(Locate.ByAutomationId("SettingsPage", ReferenceType.Absolute, null), out IElement _);
		}
		internal IToggleButtonElement GetDnDToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("DnDMenuButton", ReferenceType.Relative, null));
		}
		internal bool TryLocateDndPageElement()
		{
			// The do-not-disturb view uses the ID DndArea, which is different from its button ID
			// DnDMenuButton.
			return TryCreateElement(Locate.ByAutomationId("DndArea", ReferenceType.Absolute, null), out IElement _);
		}
		internal IToggleButtonElement GetMasterVolumeToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("MasterVolumeButton", ReferenceType.Relative, null));
		}
		internal bool TryLocateMasterVolumePageElement()
		{
			// The volume view is probed as VolumeArea, apart from the MasterVolumeButton that
			// opens it.
			return TryCreateElement(Locate.ByAutomationId("VolumeArea", ReferenceType.Absolute, null), out IElement _);
		}
		internal ITextBoxElement GetMasterVolumeToggleButtonTextElement()
		{
			// This is a text element inside the master volume button area, found relative to the
			// panel, and is returned as ITextBoxElement.
			return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("SidePanelMasterVolumeMuteText", ReferenceType.Relative, null));
		}
		internal IButtonElement GetGlobalReleaseButton()
		{
			// Unlike the other side panel controls, the hangup button is returned as a plain
			// IButtonElement rather than a toggle button.
			return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadHangupBtn", ReferenceType.Relative, null));
		}
		/// <summary>
		/// These availability probes use absolute lookups, while the matching Get methods look the
		/// same IDs up relative to the panel.
		/// </summary>
		internal bool TryLocatePaginationButton()
		{
			return TryCreateElement(Locate.ByAutomationId("ChangePageBtn", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateGlobalSearchButton()
		{
			return TryCreateElement(Locate.ByAutomationId("SearchBtn", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateHistoryButton()
		{
			return TryCreateElement(Locate.ByAutomationId("HistoryBtn", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateCommunityButton()
		{
			return TryCreateElement(Locate.ByAutomationId("DialPadCommunityBtn", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateSettingsButton()
		{
			return TryCreateElement(Locate.ByAutomationId("DialPadSettingsBtn", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateDoNotDisturbButton()
		{
			return TryCreateElement(Locate.ByAutomationId("DnDMenuButton", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateMasterVolumeButton()
		{
			return TryCreateElement(Locate.ByAutomationId("MasterVolumeButton", ReferenceType.Absolute, null), out IElement _);
		}
		internal bool TryLocateGlobalReleaseButton()
		{
			// The last probe checks the same DialPadHangupBtn ID that GetGlobalReleaseButton uses,
			// but with an absolute lookup.
			return TryCreateElement(Locate.ByAutomationId("DialPadHangupBtn", ReferenceType.Absolute, null), out IElement _);
		}
	}
}
