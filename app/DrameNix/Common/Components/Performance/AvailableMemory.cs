/*
 * Three levels of available memory: Normal, Low and Insufficient.
 */
namespace DrameNix.Common.Components.Performance
{
    public enum AvailableMemory
    {
        Normal,
        Low,
        Insufficient
    }
}
