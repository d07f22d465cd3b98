/*
 * Defines string constants for call types, each value spelled exactly like its field name.
 */
namespace MineTra.Contracts
{
    /// <summary>
    /// Being const, these strings are copied into referencing assemblies at compile time, so
    /// renaming a value requires recompiling those callers.
    /// </summary>
    public class CallTypeConstants
    {
        public const string All = "All"; 
        public const string ShoutDown = "ShoutDown";
        public const string RingDown = "RingDown"; 
        public const string LargeHoot = "LargeHoot";
        public const string Intercom = "Intercom";
        public const string DIntercom = "DIntercom";
        public const string Pbx = "Pbx";
        public const string CloudDialTone = "CloudDialTone";
        public const string NonMulticastHoot = "NonMulticastHoot";
    }
}
