/*
 * Value type that says how to find an element: the search kind, its value, whether it is relative,
 * and an optional element it refers to. Because it is a struct, each assignment copies it.
 */
namespace C9UIAutomation.Elements
{
    public struct Locator
    {
        public LocatorType By { get; set; }
        public string Reference { get; set; }
        public ReferenceType ReferenceType { get; set; }
        public IElement Element { get; set; }

        public Locator(LocatorType by, string reference, ReferenceType referenceType, IElement element = null)
        {
            By = by;
            Reference = reference;
            ReferenceType = referenceType;
            Element = element;
        }
        
        public Locator(IElement element) : this(LocatorType.Element, null, ReferenceType.Relative, element) { }
    }
}
