/*
 * Invoke modes for composite call types: connect, release, Down, Momentary and Up, Start and Stop,
 * Toggle, Hoot, Undefined and None.
 */
namespace C9CallTypes.Composite.Contracts
{
    public enum CompositeInvokeMode
    {
        Automatic,
        Connect,
        Release,
        Down,
        Momentary,
        Up,
        Start,
        Stop,
        Undefined,
        Toggle,
        Disconnect,
        None,
        Hoot
    }
}
