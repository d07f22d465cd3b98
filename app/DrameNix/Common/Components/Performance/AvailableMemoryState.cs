/*
 * Three levels valued 0 to 2; Normal is the default value.
 */
namespace DrameNix.Common.Components.Performance
{
    public enum AvailableMemoryState
    {
        Normal,
        Low,
        Red
    }
}
