/*
 * Carries two strings as an event argument; only the internal constructor sets them, and anyone
 * can read them.
 */
namespace MineTra.Components.NativeAppBridge
{
    internal class DotNetEventArg
    {
        public string ArgString1 { get; private set; }
        public string ArgString2 { get; private set; }
        internal DotNetEventArg(string arg1, string arg2)
        {
            ArgString1 = arg1;
            ArgString2 = arg2;
        }
    }
}
