using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Member of a group button.
    /// </summary>
    public class GroupMember : IGroupMember
    {
        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Only the member name is read, copied once from the page's name text element.
        /// </summary>
        internal GroupMember(GroupButtonPageBase pageBase)
        {
            // This is a snapshot of the Name value. A rename later on the page is not reflected.
            Name = pageBase.GetNameText().Name;
        }
    }
}
