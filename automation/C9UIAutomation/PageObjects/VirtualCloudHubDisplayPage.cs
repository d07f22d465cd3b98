/*
 * Wraps one Virtual CloudHub display as a page object. It reads each of the display's eight rows,
 * turns each row into a row page of the matching kind, and reaches display buttons in the
 * two-button rows by stack and row index. Searches walk rows 0 to 7 in order and test each button
 * of a two-button row against a predicate. The first hit comes back as a stack and index that the
 * lookup methods accept again. Presses go through the base class's button element for that stack
 * and index, wrapped in a fresh button page on each call. No row or button page is cached, so
 * every call reads the UI again.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class VirtualCloudHubDisplayPage : VirtualCloudHubDisplayPageBase, IVirtualCloudHubDisplayPage
    {

        /// <summary>
        /// The display value is kept only to pass it on to each row page that GetDisplayRowPage
        /// builds; the window and element go to the base class.
        /// </summary>
        public VirtualCloudHubDisplayPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display) : base(windowElement, element)
        {
            Display = display;
        }
        VirtualCloudHubDisplay Display { get; }

        public string Title
        {
            get
            {
                return GetTitleText().Text;
            }
        }

        /// <summary>
        /// Walks all eight rows lazily and keeps only the two-button rows. It flattens them into
        /// one list with the Lower button before the Upper button of each row. A display with three
        /// such rows yields six pages, and one with none yields an empty list.
        /// </summary>
        public IEnumerable<IVirtualCloudHubDisplayButtonPage> GetDisplayButtonPages( ) => GetDisplayRowPages()
            .Where(row => row is VirtualCloudHubDisplayRowButtonDuoPage)
            .Aggregate(new List<IVirtualCloudHubDisplayButtonPage>(),
                                      delegate (List<IVirtualCloudHubDisplayButtonPage> list, IVirtualCloudHubDisplayRowPage row)
                                      {
                                          list.Add(row.GetDisplayButtonPage(VirtualCloudHubButtonStack.Lower));
                                          list.Add(row.GetDisplayButtonPage(VirtualCloudHubButtonStack.Upper));
                                          return list;
                                      });
        /// <summary>
        /// The button index is the row index, so index 3 means the row at position 3. If that row
        /// is of any other kind, this throws rather than returning null.
        /// </summary>
        public IVirtualCloudHubDisplayButtonPage GetDisplayButtonPage(VirtualCloudHubButtonStack buttonStack, int buttonIndex)
        {
            var rowPage = GetDisplayRowPage(buttonIndex);
            var duoRowPage = rowPage as VirtualCloudHubDisplayRowButtonDuoPage;
            if (duoRowPage != null)
            {
                return duoRowPage.GetDisplayButtonPage(buttonStack);
            } else
            {
                throw new Exception("the display row does not contain button");
            }
        }
        /// <summary>
        /// Unlike GetDisplayButtonPage, this wraps the raw button element from the base class in a
        /// plain button page, which is what Press, PressAndHold and Release act on.
        /// </summary>
        public IVirtualCloudHubButtonPage GetButtonPage(VirtualCloudHubButtonStack buttonStack, int buttonIndex)
        {
            return new VirtualCloudHubButtonPage(WindowElement, GetButton(buttonStack, buttonIndex));
        }
        public void PressButton(VirtualCloudHubButtonStack buttonStack, int buttonIndex)
        {

            GetButtonPage(buttonStack, buttonIndex).Press();
        }

        public bool TryGetButton(Func<IVirtualCloudHubDisplayButtonPage, bool> match, out IVirtualCloudHubDisplayButtonPage buttonPage)
        {
            // The null checks let the nullable outputs be cast; a true result from the search
            // below sets both outputs.
            if (TryGetButtonStackAndIndex(match, out VirtualCloudHubButtonStack? buttonStack, out int? buttonIndex) && buttonStack != null && buttonIndex != null)
            {
                    buttonPage = GetDisplayButtonPage((VirtualCloudHubButtonStack) buttonStack, (int)buttonIndex);
                    return true;
            }
            buttonPage = null;
            return false;
        }

        public bool TryGetButton(string label, out IVirtualCloudHubDisplayButtonPage buttonPage)
        {
            // Compares the whole label with ==, so the match is exact and case sensitive. GetLabel
            // throws on Empty and Clear button pages, so if the search reaches such a page before
            // a match, it ends with that exception.
            return TryGetButton(btn => btn.GetLabel() == label, out buttonPage);
        }

        public bool TryGetButtonStackAndIndex(Func<IVirtualCloudHubDisplayButtonPage, bool> match, out VirtualCloudHubButtonStack? buttonStack, out int? buttonIndex)
        {
            // Both outputs start as null, so a miss leaves them null.
            buttonStack = null;
            buttonIndex = null;
            // Rows are tried from 0 upward, and within a row the stacks are tried in the order
            // Enum.GetValues gives them. The first button the predicate accepts wins, so with
            // duplicate labels the lowest row is returned.
            for (int i = 0; i < 8; i++)
            {
                var rowPage = GetDisplayRowPage(i);
                if (rowPage is VirtualCloudHubDisplayRowButtonDuoPage duoRowPage)
                {
                    foreach (VirtualCloudHubButtonStack buttonStackValue in Enum.GetValues(typeof(VirtualCloudHubButtonStack)))
                    {
                        if(match( duoRowPage.GetDisplayButtonPage(buttonStackValue)))
                        {
                            buttonIndex = i;
                            buttonStack = buttonStackValue;
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        public bool TryGetButtonStackAndIndex(string buttonLabel, out VirtualCloudHubButtonStack? buttonStack, out int? buttonIndex)
        {
            return TryGetButtonStackAndIndex((IVirtualCloudHubDisplayButtonPage btn) => btn.GetLabel() == buttonLabel, out buttonStack, out buttonIndex);
        }
        /// <summary>
        /// Presses through a fresh button page over the element that the base class finds for this
        /// navigation button.
        /// </summary>
        public void PressNavigationButton(VirtualCloudHubNavigationButton navigationButton)
        {
            GetNavigationButtonPage(navigationButton).Press();
        }

        public IVirtualCloudHubButtonPage GetNavigationButtonPage(VirtualCloudHubNavigationButton navigationButton)
        {
            return new VirtualCloudHubButtonPage(WindowElement, GetNavigationButton(navigationButton));
        }

        /// <summary>
        /// Reads a separate text element tied to the navigation button, not the button element
        /// itself.
        /// </summary>
        public string GetNavigationButtonDescription(VirtualCloudHubNavigationButton navigationButton)
        {
            return GetNavigationButtonTextElement(navigationButton).Text;
        }

        /// <summary>
        /// Reads the row's type from the base row page and picks the page class from it. Every kind
        /// gets the same element, display and index. An unrecognised type throws instead of falling
        /// back to a generic row.
        /// </summary>
        public IVirtualCloudHubDisplayRowPage GetDisplayRowPage(int index)
        {
            var displayRowPage = GetDisplayRowPageBase(index);

            switch (displayRowPage.Type.ToVirtualCloudHubDisplayRowType())
            {
                case VirtualCloudHubDisplayRowType.ButtonDisplayDuo:
                    return new VirtualCloudHubDisplayRowButtonDuoPage(WindowElement, displayRowPage.Element, Display, index);
                case VirtualCloudHubDisplayRowType.BlankRow:
                    return new VirtualCloudHubDisplayRowBlankPage(WindowElement, displayRowPage.Element, Display, index);
                case VirtualCloudHubDisplayRowType.SimpleCallWell:
                    return new VirtualCloudHubDisplayRowSimpleCallWellPage(WindowElement, displayRowPage.Element, Display, index);
                case VirtualCloudHubDisplayRowType.CallWell:
                    return new VirtualCloudHubDisplayRowCallWellPage(WindowElement, displayRowPage.Element, Display, index);
                case VirtualCloudHubDisplayRowType.VolumeAdjust:
                    return new VirtualCloudHubDisplayRowVolumeAdjustPage(WindowElement, displayRowPage.Element, Display, index);
                case VirtualCloudHubDisplayRowType.VolumeRight:
                    return new VirtualCloudHubDisplayRowVolumeRightPage(WindowElement, displayRowPage.Element, Display, index);
                default:
                    throw new Exception("Display row type not recognised");
            }
        }
        /// <summary>
        /// Because of yield, each row is located only when it is enumerated, so a caller that stops
        /// early never reads the later rows.
        /// </summary>
        IEnumerable<IVirtualCloudHubDisplayRowPage> GetDisplayRowPages( )
        {
            for (int row = 0; row < 8; row++)
                yield return GetDisplayRowPage(row);
        }
    }
}
