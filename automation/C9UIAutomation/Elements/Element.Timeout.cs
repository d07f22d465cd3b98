// Stands in for the part of the partial class Element that holds its default time-out, which the element constructors name but the parts do not hold.
namespace C9UIAutomation.Elements
{
    public partial class Element
    {
        /// <summary>
        /// 10000 ms, the default that TextElement and IAutomationElement's waits use as well.
        /// </summary>
        public const int DEFAULT_TIMEOUT_MILLISECONDS = 10000;
    }
}
