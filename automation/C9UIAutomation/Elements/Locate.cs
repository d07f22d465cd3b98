/*
 * Shorthand constructors for Locator. Each string-based helper tags the search value with its
 * LocatorType and defaults to a relative reference with no root element. ByElement wraps an
 * existing element, and None gives an absolute locator with no value.
 */
namespace C9UIAutomation.Elements
{
    public static class Locate
    {
        /// <summary>
        /// ById and ByAutomationId map to separate LocatorType values, Id and AutomationId.
        /// </summary>
        public static Locator ById(string id, ReferenceType referenceType = ReferenceType.Relative, IElement rootElement = null)
        {
            return new Locator(LocatorType.Id, id, referenceType, rootElement);
        }
        
        public static Locator ByAutomationId(string automationId, ReferenceType referenceType = ReferenceType.Relative, IElement rootElement = null)
        {
            return new Locator(LocatorType.AutomationId, automationId, referenceType, rootElement);
        }
        
        public static Locator ByName(string name, ReferenceType referenceType = ReferenceType.Relative, IElement rootElement = null)
        {
            return new Locator(LocatorType.Name, name, referenceType, rootElement);
        }
        
        public static Locator ByClassName(string className, ReferenceType referenceType = ReferenceType.Relative, IElement rootElement = null)
        {
            return new Locator(LocatorType.ClassName, className, referenceType, rootElement);
        }

        public static Locator ByLocalizedControlType(string localizedControlType, ReferenceType referenceType = ReferenceType.Relative, IElement rootElement = null)
        {
            return new Locator(LocatorType.LocalizedControlType, localizedControlType, referenceType, rootElement);
        }

        public static Locator ByXPath(string xPath, ReferenceType referenceType = ReferenceType.Relative, IElement rootElement = null)
        {
            return new Locator(LocatorType.Xpath, xPath, referenceType, rootElement);
        }
        
        /// <summary>
        /// Leaves Reference null and sets the reference Relative; ElementFactory throws later if
        /// element is null.
        /// </summary>
        public static Locator ByElement(IElement element)
        {
            return new Locator(element);
        }

        /// <summary>
        /// The only helper here that returns an Absolute reference.
        /// </summary>
        public static Locator None()
        {
            return new Locator(LocatorType.None, null, ReferenceType.Absolute);
        }
    }
}
