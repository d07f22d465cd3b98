// Stands in for the extension IntArrayToString of C9UIAutomation, which Element and the invitation page call on a runtime id
// but the parts do not hold: the id's parts with dots between them.
namespace C9UIAutomation
{
    public static class RuntimeIdExtensions
    {
        public static string IntArrayToString(this int[] runtimeId)
        {
            return string.Join(".", runtimeId);
        }
    }
}
