/*
 * Describes one selected intercom invite. Its type comes from the wrapped element's ItemType, and
 * for group invites only, its member count comes from the NumberOfUsers text.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class SelectedInvitePage : SelectedInvitePageBase, ISelectedInvitePage
    {
        public string Name => "";

        /// <summary>
        /// The type is checked first, so a non-group invite throws a clear message. int.Parse also
        /// throws if the text is not a whole number.
        /// </summary>
        public int MemberCount
        {
            get
            {
                if (Type != IntercomInviteType.Group)
                {
                    throw new Exception("The invite is not a group invite");
                }
                return int.Parse(GetMemberCountText().Text);
            }
        }

        public IntercomInviteType Type => Element.ItemType.ToIntercomInviteType();

        #region CTOR

        internal SelectedInvitePage(IWindowElement windowElement, IElement element) : base(windowElement, element) { }
        #endregion
    }
}
