/*
 * Press-and-hold contract in two forms, plain and mouse-driven, each with a matching release.
 */
namespace C9UIAutomation.Elements
{
    public interface IClickAndHoldable
    {
        void ClickAndHold();

        void Release();

        void MouseClickAndHold();

        void MouseRelease();
    }
}
