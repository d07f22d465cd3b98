/*
 * Wraps one contact row of the contacts list. While collapsed, phone data comes from single number
 * and type texts; once expanded, it comes from parallel lists of numbers and types, so every phone
 * getter checks IsExpanded first. GetPhoneList pairs the two lists by position through
 * BuildPhoneList. Expand and Collapse set the expander toggle and poll until its state follows,
 * throwing on timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Core;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactPage : ContactPageBase, IContactPage
    {
        public ContactPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public bool IsExpandable()
        {
            IToggleButtonElement expanderToggle;
            return TryGetExpanderToggle(out expanderToggle);
        }

        public bool IsExpanded()
        {
            IToggleButtonElement expanderToggle;
            // A row with no expander counts as not expanded, so the phone getters fall back to the
            // collapsed texts.
            return TryGetExpanderToggle(out expanderToggle) && expanderToggle?.Checked == true;
        }

        public void Expand()
        {
            // Throws when the row has no expander and returns at once when it is already expanded.
            // Otherwise it checks the toggle and polls every 100 ms for up to 10 seconds.
            if (!TryGetExpanderToggle(out var expanderToggle) || expanderToggle == null)
            {
                throw new Exception("Cannot expand this contact");
            }

            if (expanderToggle.Checked)
            {
                return;
            }

            expanderToggle.Check(true);
            if (!Utils.IsTrueBeforeTimeOut(() => expanderToggle.Checked, 10000, 100))
            {
                throw new Exception("The contact failed to expand");
            }
        }

        public void Collapse()
        {
            // Collapsing a row that is already collapsed or has no expander throws, whereas Expand
            // treats an already expanded row as done.
            if (!TryGetExpanderToggle(out var expanderToggle) || expanderToggle == null || !expanderToggle.Checked)
            {
                throw new Exception("Cannot collapse this contact");
            }

            if (!expanderToggle.Checked)
            {
                return;
            }

            // Check(false) is used to collapse; the state is then polled until it reads false.
            expanderToggle.Check(false);
            if (!Utils.IsFalseBeforeTimeOut(() => expanderToggle.Checked, 10000, 100))
            {
                throw new Exception("The contact failed to collapse");
            }
        }

        public string GetName()
        {
            return GetNameText().Text;
        }

        public Phone GetPreferredPhone()
        {
            return new Phone(GetPreferredPhoneType(), GetPreferredPhoneNumber());
        }

        public string GetPreferredPhoneNumber()
        {
            if (!IsExpanded())
            {
                return GetPhoneNumberText().Text;
            }

            // When expanded, the preferred number is the first one in the list; First throws if
            // the list is empty.
            return GetPhoneNumbers().First();
        }

        public PhoneNumberType GetPreferredPhoneType()
        {
            if (!IsExpanded())
            {
                return GetPhoneTypeText().Text.ToPhoneNumberType();
            }

            // Takes the first type in the expanded list, so it lines up with the first number used
            // by GetPreferredPhoneNumber.
            return GetPhoneTypes().First();
        }

        public List<Phone> GetPhoneList()
        {
            return BuildPhoneList(GetPhoneNumbers(), GetPhoneTypes());
        }

        public List<string> GetPhoneNumbers()
        {
            if (!IsExpanded())
            {
                return new List<string> { GetPhoneNumberText().Text };
            }

            return GetPhoneNumberList().GetItems().Select(elt => elt.Text).ToList();
        }

        public List<PhoneNumberType> GetPhoneTypes()
        {
            if (!IsExpanded())
            {
                return new List<PhoneNumberType> { GetPhoneTypeText().Text.ToPhoneNumberType() };
            }

            return GetPhoneTypeList().GetItems().Select(elt => elt.Text.ToPhoneNumberType()).ToList();
        }

        public bool IsVisibleTo(VisibilityFilter filter)
        {
            // All matches without reading the text. Only Me and Entire Firm need the exact text,
            // while the group filters match substrings. A text containing Group satisfies AnyGroup
            // and PrivateGroupOrGroup, and one containing Individual satisfies AnyPrivateGroup and
            // PrivateGroupOrGroup. Filters not in the switch give false.
            switch (filter) {
                case VisibilityFilter.All:
                    return true;
                case VisibilityFilter.OnlyMe:
                    return GetVisibleToText().Text == "Only Me" ;
                case VisibilityFilter.EntireFirm:
                    return GetVisibleToText().Text == "Entire Firm";
                case VisibilityFilter.AnyGroup:
                    return GetVisibleToText().Text.Contains("Group");
                case VisibilityFilter.AnyPrivateGroup:
                    return GetVisibleToText().Text.Contains("Individual");
                case VisibilityFilter.PrivateGroupOrGroup:
                    return GetVisibleToText().Text.Contains("Group") || GetVisibleToText().Text.Contains("Individual");
                default:
                    return false;
            }
        }

        public string GetOwner()
        {
            return GetOwnerText().Text;
        }

        public bool HasPage()
        {
            // The container's ItemStatus must parse as a boolean; bool.Parse throws on any other
            // text.
            return bool.Parse(GetAddRemoveButtonContainer().ItemStatus);
        }

        public string GetPage()
        {
            return GetPageText().Text;
        }

        public IContactPage Add()
        {
            // Add and Remove return this same row object so calls can be chained.
            GetAddButton().Invoke();
            return this;
        }

        public IContactPage Remove()
        {
            GetRemoveButton().Invoke();
            return this;
        }

        public IContactDetailFlyOutPage Edit()
        {
            GetEditButton().Invoke();
            // The returned fly-out page is built on the window element, not on this row's element.
            return new ContactDetailFlyOutPage(WindowElement);
        }

        // Private
        private static List<Phone> BuildPhoneList(List<string> phoneNumbers, List<PhoneNumberType> phoneTypes)
        {
            // Numbers and types are paired by index, so the counts must match. For example, two
            // numbers and two types give two Phone objects, number 0 with type 0 and number 1 with
            // type 1, while two numbers and one type throw.
            if (phoneNumbers.Count != phoneTypes.Count)
            {
                throw new Exception("The number of phone numbers and types do not match");
            }

            return phoneNumbers.Select((phoneNumber, i) => new Phone(phoneTypes[i], phoneNumber)).ToList();
        }
    }
}
