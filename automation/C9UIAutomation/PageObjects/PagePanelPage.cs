/*
 * Turns the trader buttons listed in the page panel into typed page objects. GetTraderButtons
 * takes the items from the base class's button list and maps each one through GetTraderButtonPage.
 * That method reads the button's type through a short-lived TraderButtonPageBase and then builds
 * the page class for that type. Every page object it returns shares this panel's WindowElement
 * along with its own raw element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Buttons;

namespace C9UIAutomation.PageObjects
{
    public class PagePanelPage : PagePanelPageBase, IPagePanelPage
    {
        public PagePanelPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Lazily projects each listed trader button into a typed page object; enumeration throws
        /// on an unknown button type.
        /// </summary>
        public IEnumerable<ITraderButtonPage> GetTraderButtons()
        {
            // The list and its items are fetched when this method is called, but Select is
            // deferred, so each element is wrapped only when enumerated, and each enumeration
            // builds new page objects.
            return GetTraderButtonList().GetItems().Select(GetTraderButtonPage);
        }

        /// <summary>
        /// The button type is read through a generic base page first, then the element is wrapped
        /// in the page class for that type.
        /// </summary>
        private ITraderButtonPage GetTraderButtonPage(IElement element)
        {
            // This wrapper is used only to read Type and is then discarded; the returned page
            // wraps the same element again.
            var baseElement = GetTraderButtonPageBase(element);
            var buttonType = baseElement.Type.ToTraderButtonType();
            switch (buttonType)
            {
                case TraderButtonType.AudioBroadcast:
                    return new AudioBroadcastTraderButtonPage(WindowElement, element);
                case TraderButtonType.CdtBoxOn:
                    return new CdtBoxOnTraderButtonPage(WindowElement, element);
                case TraderButtonType.CdtLineAppearance:
                    return new CdtLineAppearanceTraderButtonPage(WindowElement, element);
                case TraderButtonType.CdtSpeedDial:
                    return new CdtSpeedDialTraderButtonPage(WindowElement, element);
                // Empty and EmptyFloat are separate types with separate page classes, so a check
                // for one does not match the other.
                case TraderButtonType.Empty:
                    return new EmptyTraderButtonPage(WindowElement, element);
                case TraderButtonType.EmptyFloat:
                    return new EmptyFloatTraderButtonPage(WindowElement, element);
                case TraderButtonType.Group:
                    return new GroupTraderButtonPage(WindowElement, element);
                case TraderButtonType.Hoot:
                    return new HootTraderButtonPage(WindowElement, element);
                case TraderButtonType.Intercom:
                    return new IntercomTraderButtonPage(WindowElement, element);
                // The enum member name and the page class name differ here and in the next case,
                // so match them by case rather than by name when adding types.
                case TraderButtonType.SipDynamicIntercomSpeedDial:
                    return new SipDynamicIntercomTraderButtonPage(WindowElement, element);
                case TraderButtonType.NonMultiCastHoot:
                    return new NonMulticastHootTraderButtonPage(WindowElement, element);
                case TraderButtonType.PbxLineAppearance:
                    return new PbxLineAppearanceTraderButtonPage(WindowElement, element);
                case TraderButtonType.PbxSpeedDial:
                    return new PbxSpeedDialTraderButtonPage(WindowElement, element);
                case TraderButtonType.Pending:
                    return new PendingTraderButtonPage(WindowElement, element);
                case TraderButtonType.RingDown:
                    return new RingDownTraderButtonPage(WindowElement, element);
                case TraderButtonType.ShoutDown:
                    return new ShoutDownTraderButtonPage(WindowElement, element);
                case TraderButtonType.TvAudio:
                    return new TvAudioTraderButtonPage(WindowElement, element);
            }
            // Reached when the element's type maps to a TraderButtonType with no case above.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Creates a fresh wrapper on every call; nothing is cached between buttons.
        /// </summary>
        private TraderButtonPageBase GetTraderButtonPageBase(IElement element)
        {
            return new TraderButtonPageBase(WindowElement, element);
        }
    }
}
