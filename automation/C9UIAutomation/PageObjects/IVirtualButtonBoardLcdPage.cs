/*
 * Holds four read-only text lines, Text1 to Text4, of a virtual button board LCD.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IVirtualButtonBoardLcdPage
    {
        string Text1 { get; }
        string Text2 { get; }
        string Text3 { get; }
        string Text4 { get; }
    }
}
