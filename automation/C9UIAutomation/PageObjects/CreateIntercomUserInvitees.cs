/*
 * Wraps one user row of the intercom invitation tree. CheckUser casts the row's checkbox to
 * ICheckable and sets it to the requested state.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateIntercomUserInvitees : CreateInvitationIntercomUserPageBase, ICreateIntercomUserInvitees
    {
        public string Name => base.Name;

        public CreateIntercomUserInvitees(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {

        }

        public void CheckUser(bool check)
        {
            var checkBox = (ICheckable)GetCheckBox();
            checkBox.Check(check);
        }
    }
}
