/*
 * Wraps a UI element passed in by the caller, and GetText finds the TextBlock under that element
 * and returns it as a text element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
   public class ActivityIndicatorDelaysPageBase : PageBase
   {
      public ActivityIndicatorDelaysPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
      {
      }

      internal ITextElement GetText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock", ReferenceType.Relative));
      }
   }
}
