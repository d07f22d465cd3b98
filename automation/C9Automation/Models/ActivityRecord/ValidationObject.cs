/*
 * Pairs a name with a pass or fail flag.
 */
namespace C9Automation.Models.ActivityRecord
{
    public class ValidationObject
    {
        public string Name { get; set; }
        public bool Valid { get; set; }
    }
}
