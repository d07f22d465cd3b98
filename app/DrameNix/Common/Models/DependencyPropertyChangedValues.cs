/*
 * Pairs an integer's old and new values, both defaulting to zero.
 */
namespace DrameNix.Common.Models
{
    public class DependencyPropertyChangedValues
    {
        public int OldValue { get; set; }
        public int NewValue { get; set; }
    }
}
