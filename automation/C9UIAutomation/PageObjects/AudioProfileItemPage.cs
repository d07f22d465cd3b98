/*
 * Wraps one row of the audio profile list, whose element the caller supplies, and exposes the
 * profile name and a delete action. The base class keeps the lookups internal, and the derived
 * class republishes them through IAudioProfileItemPage.
 */
#region Using Directives

using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class AudioProfileItemPageBase : PageBase
    {
        public AudioProfileItemPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// The name is read from the row element's ItemStatus property, not from the child text
        /// that GetNameText locates, so no child lookup is needed.
        /// </summary>
        internal string Name => Element.ItemStatus;

        internal IButtonElement GetDeleteButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioProfileDeleteButton"));
        }

        internal ITextElement GetNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("AudioProfileNameText"));
        }
    }

    public class AudioProfileItemPage : AudioProfileItemPageBase, IAudioProfileItemPage
    {
        public AudioProfileItemPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// The new modifier hides the internal base property with a public one that returns the
        /// same value, so the interface can expose it.
        /// </summary>
        public new string Name => base.Name;

        public void Delete()
        {
            // The delete button is looked up inside this row, so only this row's profile is
            // targeted. Any confirmation dialog that appears is handled by DeleteAudioProfilePage.
            GetDeleteButton().Click();
        }

        public string GetName()
        {
            return GetNameText().Text;
        }
    }
}
