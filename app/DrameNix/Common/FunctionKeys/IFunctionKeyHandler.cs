/*
 * One function key's behaviour: its mapped function, display texts, a settable state, and a press
 * handler told whether the press came from CloudHub.
 */
namespace DrameNix.Common.FunctionKeys {
    public interface IFunctionKeyHandler {
        MappedFunctionKey MappedFunction { get; }
        string Label { get; }
        string Description { get; }
        string Category { get; }
        void PressButton(bool pressed, bool fromCloudHub);
        FunctionState State { get; set; }
    }
}
